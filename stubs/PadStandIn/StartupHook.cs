// A plain stand-in for the Xbox 360 pad, written from the game's callers (InputHandler.cs).
// A .NET startup hook (DOTNET_STARTUP_HOOKS=<path>/PadStandIn.dll): before Main it attaches an SDL
// virtual game controller to the SDL library MonoGame loaded; MonoGame opens it as PlayerIndex.One.
// It plays the script named by FIREBALL_PAD_SCRIPT and writes each change of the vibration the game
// sets ("seconds left right") to the file named by FIREBALL_PAD_LOG. Script lines ('#' starts a comment):
//   wait 2.5             the script goes on after 2.5 seconds
//   press Start          down 0.1 s, up 0.1 s, then the script goes on
//   hold A 1.5           down now, up 1.5 s later; the script goes on at once
//   stick left 0 1       x y from -1 to 1, y up; stays until changed
//   trigger right 1      0 to 1; stays until changed
// Controls: A B X Y Back Start LS RS LB RB DPadUp DPadDown DPadLeft DPadRight LT RT.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public static unsafe class StartupHook
{
    [StructLayout(LayoutKind.Sequential)]
    struct VirtualJoystickDesc
    {
        public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
        public uint button_mask, axis_mask;
        public IntPtr name, userdata, update, set_player_index, rumble, rumble_triggers, set_led, send_effect;
    }

    // SDL_GameControllerButton order, then the trigger axes: SDL maps the virtual pad's button i to controller button i
    // (5 is the Guide button, which the game never reads)
    static readonly string[] control_names = { "A", "B", "X", "Y", "Back", null, "Start", "LS", "RS", "LB", "RB", "DPadUp", "DPadDown", "DPadLeft", "DPadRight", "LT", "RT" };

    static IntPtr joystick;
    static delegate* unmanaged[Cdecl]<IntPtr, int, short, int> set_axis;
    static delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> set_button;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static readonly List<Action<double>> steps = new List<Action<double>>();
    static readonly List<(int control, double at, bool press)> releases = new List<(int control, double at, bool press)>();
    static int next_step;
    static double busy_until;
    static string log_path;
    static int last_left, last_right;

    public static void Initialize()
    {
        string script = Environment.GetEnvironmentVariable("FIREBALL_PAD_SCRIPT");
        if (!string.IsNullOrEmpty(script))
            Play(File.ReadAllText(script));
        log_path = Environment.GetEnvironmentVariable("FIREBALL_PAD_LOG");
        if (string.IsNullOrEmpty(log_path))
            log_path = null;
        else
            File.WriteAllText(log_path, "");

        Attach();
    }

    // Attaches the pad to MonoGame's SDL; a test calls it again for each game, since a game's Dispose quits SDL.
    public static void Attach()
    {
        // the SDL that MonoGame's internal Sdl class loaded (reading the field runs its loader)
        IntPtr sdl = (IntPtr)Type.GetType("Sdl, MonoGame.Framework", true).GetField("NativeLibrary").GetValue(null);
        set_axis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
        set_button = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
        var set_hint = (delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int>)NativeLibrary.GetExport(sdl, "SDL_SetHint");
        var init = (delegate* unmanaged[Cdecl]<uint, int>)NativeLibrary.GetExport(sdl, "SDL_InitSubSystem");
        var attach = (delegate* unmanaged[Cdecl]<VirtualJoystickDesc*, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx");
        var open = (delegate* unmanaged[Cdecl]<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");

        set_hint(Marshal.StringToHGlobalAnsi("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS"), Marshal.StringToHGlobalAnsi("1"));
        init(0x200 | 0x2000); // SDL_INIT_JOYSTICK | SDL_INIT_GAMECONTROLLER; MonoGame's SDL_Init adds to the count
        var desc = new VirtualJoystickDesc
        {
            version = 1, type = 1, naxes = 6, nbuttons = 15, button_mask = 0x7fff, axis_mask = 0x3f,
            name = Marshal.StringToHGlobalAnsi("Fireball pad stand-in"),
            update = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&Update,
            rumble = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, ushort, ushort, int>)&Rumble,
        };
        joystick = open(attach(&desc));
        Set(15, false);
        Set(16, false);
    }

    // Plays a script from now on, in place of the rest of the current one (the hook plays FIREBALL_PAD_SCRIPT).
    public static void Play(string script)
    {
        steps.Clear();
        next_step = 0;
        busy_until = 0;
        foreach (string line in script.Split('\n'))
        {
            string[] w = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length > 0)
                steps.Add(Parse(w, line));
        }
    }

    static Action<double> Parse(string[] w, string line)
    {
        switch (w[0].ToLowerInvariant())
        {
            case "wait":
                double wait = Number(w[1]);
                return now => busy_until = now + wait;
            case "press":
                int pressed = Control(w[1]);
                return now => { Set(pressed, true); releases.Add((pressed, now + 0.1, true)); busy_until = double.MaxValue; };
            case "hold":
                int held = Control(w[1]);
                double seconds = Number(w[2]);
                return now => { Set(held, true); releases.Add((held, now + seconds, false)); };
            case "stick":
                int stick = w[1] == "right" ? 2 : 0;
                short x = Axis(Number(w[2])), y = Axis(-Number(w[3]));
                return now => { set_axis(joystick, stick, x); set_axis(joystick, stick + 1, y); };
            case "trigger":
                int trigger = w[1] == "right" ? 5 : 4;
                short t = Axis(Number(w[2]) * 2 - 1);
                return now => set_axis(joystick, trigger, t);
        }
        throw new FormatException("pad script line: " + line);
    }

    static int Control(string name)
    {
        int i = Array.FindIndex(control_names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        return i >= 0 ? i : throw new FormatException("pad control: " + name);
    }

    static double Number(string s)
    {
        return double.Parse(s, CultureInfo.InvariantCulture);
    }

    static short Axis(double v)
    {
        return (short)Math.Round(v < 0 ? v * 32768 : v * 32767);
    }

    static void Set(int control, bool down)
    {
        if (control < 15)
            set_button(joystick, control, (byte)(down ? 1 : 0));
        else
            set_axis(joystick, control - 11, (short)(down ? 32767 : -32768));
    }

    // SDL calls this each time MonoGame pumps events (once or a few times in a row per frame); a change
    // made here is seen by the game's next Update, and one 0.1 s later falls in a later frame
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    static void Update(IntPtr userdata)
    {
        double now = clock.Elapsed.TotalSeconds;
        for (int i = releases.Count - 1; i >= 0; i--)
            if (now >= releases[i].at)
            {
                Set(releases[i].control, false);
                if (releases[i].press)
                    busy_until = now + 0.1;
                releases.RemoveAt(i);
            }
        while (next_step < steps.Count && now >= busy_until)
            steps[next_step++](now);
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    static int Rumble(IntPtr userdata, ushort left, ushort right)
    {
        if (log_path != null && (left != last_left || right != last_right))
            File.AppendAllText(log_path, string.Format(CultureInfo.InvariantCulture, "{0:0.000} {1:0.000} {2:0.000}\n", clock.Elapsed.TotalSeconds, left / 65535.0, right / 65535.0));
        last_left = left;
        last_right = right;
        return 0;
    }
}
