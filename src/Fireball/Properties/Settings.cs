/*
 * Declares an internal sealed settings class whose constructor and saving handler do nothing.
 */
using System.Configuration;

namespace Crossfire.Properties {
    internal sealed class Settings {
        
        public Settings() {
        }
        
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
        }
    }
}
