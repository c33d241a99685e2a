using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using EasyStorage;

public class Data { public int score; public string name; }

class G : Game {
    public GraphicsDeviceManager g;
    public int selected, canceled;
    public ISaveDevice saveDevice;
    public G() {
        g = new GraphicsDeviceManager(this);
        Components.Add(new GamerServicesComponent(this));
        var sharedDevice = new EasyStorage.SharedSaveDevice("Fireball");
        Components.Add(sharedDevice);
        sharedDevice.DeviceSelected += (s, e) => selected++;
        sharedDevice.DeviceSelectorCanceled += (s, e) => { e.Response = SaveDeviceEventResponse.Force; canceled++; };
        sharedDevice.DeviceSelectorCanceled += (s, e) => SetControllerIndex(s, e);
        sharedDevice.DeviceDisconnected += (s, e) => { e.Response = SaveDeviceEventResponse.Force; };
        sharedDevice.DeviceDisconnected += (s, e) => SetControllerIndex(s, e);
        sharedDevice.PromptForDevice();
        saveDevice = sharedDevice;
    }
    public void SetControllerIndex(object sender, EasyStorage.SaveDeviceEventArgs eventArgs) { eventArgs.PlayerToPrompt = null; }
}

static class P {
    static void Check(bool ok, string what) { Console.WriteLine((ok ? "OK   " : "FAIL ") + what); if (!ok) Environment.ExitCode = 1; }
    static XmlSerializer ser = new XmlSerializer(typeof(Data));
    static Data saved = new Data { score = 1234, name = "Ace" }, loaded;
    static void SerializeSaveData(Stream s) { ser.Serialize(s, saved); }
    static void DeserializeSaveData(Stream s) { loaded = ser.Deserialize(s) as Data; }

    static void Main() {
        // GamerServices
        Check(Guide.IsTrialMode, "trial by default");
        Guide.ShowMarketplace(PlayerIndex.One);
        Check(Guide.IsTrialMode, "trial after ShowMarketplace");
        Check(Gamer.SignedInGamers[PlayerIndex.One] == null && Gamer.SignedInGamers.Count == 0, "nobody signed in");
        int ins = 0, outs = 0; SignedInGamer last = null;
        SignedInGamer.SignedIn += (s, e) => { ins++; last = e.Gamer; };
        SignedInGamer.SignedOut += (s, e) => { outs++; last = e.Gamer; };
        var gm = SignedInGamer.SignIn(PlayerIndex.Two, "Tester", true);
        Check(ins == 1 && last == gm && last.PlayerIndex == PlayerIndex.Two && Gamer.SignedInGamers[PlayerIndex.Two].Gamertag == "Tester" && Gamer.SignedInGamers.Count == 1, "sign in raises SignedIn");
        Check(gm.IsSignedInToLive && gm.Privileges.AllowPurchaseContent && gm.Privileges.AllowTradeContent && gm.Privileges.AllowOnlineSessions, "privileges");
        gm.AddFriend("Pal"); Check(gm.GetFriends().Count == 1 && gm.GetFriends()[0].Gamertag == "Pal", "friends");
        SignedInGamer.SignOut(PlayerIndex.Two);
        Check(outs == 1 && last == gm && Gamer.SignedInGamers[PlayerIndex.Two] == null, "sign out raises SignedOut");
        SignedInGamer.SignOut(PlayerIndex.Two); Check(outs == 1, "sign out of nobody is a no-op");
        Guide.SimulateTrialMode = false; Check(!Guide.IsTrialMode, "test can set full game");
        Guide.SimulateTrialMode = true;

        // EasyStorage
        string root = Path.Combine(Path.GetTempPath(), "helperA-root-" + Guid.NewGuid());
        SharedSaveDevice.RootFolder = root;
        var game = new G();
        Check(game.selected == 0, "not selected before update");
        game.RunOneFrame();
        Check(game.selected == 1, "DeviceSelected after PromptForDevice + first Update");
        game.RunOneFrame();
        Check(game.selected == 1, "DeviceSelected only once");
        var dev = game.saveDevice;
        string file_game = "Fireball.xml";
        Check(!dev.FileExists(file_game), "no file yet");
        Check(!dev.Load(file_game, DeserializeSaveData), "Load of missing file is false");
        Check(!dev.Delete(file_game), "Delete of missing file is false");
        bool ok = false;
        var t = new Thread(delegate () {
            if (dev.FileExists(file_game)) dev.Delete(file_game);
            ok = dev.Save(file_game, SerializeSaveData);
        });
        t.Start(); t.Join();
        Check(ok && File.Exists(Path.Combine(root, "Fireball", file_game)), "Save on another thread into RootFolder/Fireball");
        Check(dev.Load(file_game, DeserializeSaveData) && loaded.score == 1234 && loaded.name == "Ace", "round trip");
        saved.score = 99;
        try { dev.Save(file_game, s => { s.WriteByte(1); throw new InvalidOperationException("half"); }); } catch (InvalidOperationException) { }
        Check(dev.Load(file_game, DeserializeSaveData) && loaded.score == 1234, "failed save leaves good file");
        Check(dev.Save(file_game, SerializeSaveData) && dev.Load(file_game, DeserializeSaveData) && loaded.score == 99, "overwrite");
        Check(dev.Delete(file_game) && !dev.FileExists(file_game), "delete");
        Console.WriteLine(string.Join(",", Directory.GetFiles(Path.Combine(root, "Fireball"))));

        // Unusable folder -> canceled, Force -> prompted again
        File.WriteAllText(root + "-file", "x");
        SharedSaveDevice.RootFolder = root + "-file";
        var bad = new SharedSaveDevice("Fireball");
        int c = 0; SaveDeviceEventArgs got = null;
        bad.DeviceSelectorCanceled += (s, e) => { c++; got = e; e.Response = SaveDeviceEventResponse.Force; };
        bad.PromptForDevice(); bad.Update(new GameTime()); bad.Update(new GameTime());
        Check(c == 2 && got.PlayerToPrompt == null, "unusable folder -> canceled, Force prompts again");
        Check(!bad.Save(file_game, SerializeSaveData), "Save into unusable folder is false");
        SharedSaveDevice.RootFolder = null;
        Console.WriteLine("default folder: " + typeof(SharedSaveDevice).GetField("folder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(new SharedSaveDevice("Fireball")));
        Directory.Delete(root, true); File.Delete(root + "-file");
    }
}
