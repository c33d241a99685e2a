#!/usr/bin/env python3
"""Writes the placeholder XACT banks Content/Detonator.xgs, .xwb and .xsb.

The XACT project is missing, so every cue the code plays gets a short silent
16-bit PCM wave. Music cues are in the "Music" category and loop (a complex
sound whose play-wave event has loop count 255). "BombFilter" is a public
global variable, 0 to 100. Layouts follow the readers in MonoGame 3.8.3
(MonoGame.Framework/Audio/Xact/*.cs). Run: python3 tools/make_xact.py
"""
import os
import struct

# Every cue the game plays: add new names here.
SFX = ["ui_move", "ui_move_minor", "ui_select", "ui_back", "ui_fail",
       "complete_wave", "player_spawn", "player_death", "player_boost",
       "pickup_gold", "pickup_gold_large", "blackhole_spawn", "blackhole_die",
       "enemy_boss_die", "enemy_die", "enemy_large_die",
       "bomb_die", "enemy_spawn", "shell_hit"]
MUSIC = ["fireball_menu", "fireball_waves", "fireball_challenge",
         "fireball_alternate", "fireball_ending"]  # BrivoLor.music_names

CATEGORIES = [("Global", 0xFFFF, 0x02), ("Default", 0, 0x02), ("Music", 0, 0x03)]  # name, parent, flags (1 = background music, 2 = public)
BANK = b"Detonator"   # the .xsb finds the .xwb by this name
RATE, SAMPLES = 22050, 2205   # 0.1 s of mono 16-bit silence per cue
NONE = 0xFFFFFFFF
DEFAULT, MUSIC_CATEGORY = 1, 2   # indexes in CATEGORIES
OUT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Content")


def u8(v): return struct.pack("<B", v)
def u16(v): return struct.pack("<H", v)
def u32(v): return struct.pack("<I", v)
def names(items): return b"".join(n.encode() + b"\0" for n in items)


def xgs():
    cats = b"".join(u8(255) + u16(0) + u16(0) + u8(0) + u16(parent) + u8(0xB4) + u8(flags)  # no instance limit, 0 dB
                    for _, parent, flags in CATEGORIES)
    var = u8(0x01) + struct.pack("<fff", 0.0, 0.0, 100.0)   # BombFilter: public, global; init, min, max
    cat_names, var_names = names(n for n, _, _ in CATEGORIES), names(["BombFilter"])
    cats_at = 4 + 2 + 2 + 2 + 4 + 4 + 1 + 7 * 2 + 11 * 4   # after the header
    var_at = cats_at + len(cats)
    cat_names_at = var_at + len(var)
    var_names_at = cat_names_at + len(cat_names)
    return (b"XGSF" + u16(46) + u16(42) + u16(0) + u32(0) + u32(0) + u8(1)
            + u16(len(CATEGORIES)) + u16(1) + u16(0) + u16(0) + u16(0) + u16(0) + u16(0)
            + u32(cats_at) + u32(var_at) + u32(NONE) + u32(NONE) + u32(NONE) + u32(NONE)
            + u32(cat_names_at) + u32(var_names_at) + u32(NONE) + u32(NONE) + u32(NONE)
            + cats + var + cat_names + var_names)


def xwb(count):
    size = SAMPLES * 2
    fmt = 0 | 1 << 2 | RATE << 5 | 2 << 23 | 1 << 31   # PCM, mono, rate, block align 2, 16-bit
    data_at, meta_at = 52, 52 + 96
    wave_at = meta_at + 24 * count
    bank = (u32(0) + u32(count) + BANK.ljust(64, b"\0")   # in-memory, non-compact
            + u32(24) + u32(64) + u32(4) + u32(0) + u32(0) + u32(0))
    meta = b"".join(u32(SAMPLES << 4) + u32(fmt) + u32(i * size) + u32(size) + u32(0) + u32(0)
                    for i in range(count))
    segments = [(data_at, len(bank)), (meta_at, len(meta)), (wave_at, 0), (wave_at, 0), (wave_at, size * count)]
    return (b"WBND" + u32(46) + u32(44) + b"".join(u32(o) + u32(n) for o, n in segments)
            + bank + meta + bytes(size * count))


def sound(category, clip_at):   # complex sound, 0 dB, one clip at 0 dB with no filter
    return (u8(0x01) + u16(category) + u8(0xB4) + u16(0) + u8(0) + u16(0) + u8(1)
            + u8(0xB4) + u32(clip_at) + u16(0) + u16(0))


def clip(track, loops):   # one event: play wave `track` at 0 ms, `loops` times (255 = forever)
    return u8(1) + u32(1) + u16(0) + u8(0) + u8(0) + u16(track) + u8(0) + u8(loops) + u16(0) + u16(0)


def xsb(cues):
    head = 4 + 2 + 2 + 2 + 4 + 4 + 1 + 2 + 2 + 2 + 2 + 1 + 2 + 2 + 2 + 10 * 4 + 64
    cue_names = names(n for n, _ in cues)
    names_at = head + 5 * len(cues)
    banks_at = names_at + len(cue_names)
    sounds_at = banks_at + 64
    clips_at = sounds_at + len(sound(0, 0)) * len(cues)
    simple = b"".join(u8(0) + u32(sounds_at + len(sound(0, 0)) * i) for i in range(len(cues)))
    sounds = b"".join(sound(c, clips_at + len(clip(0, 0)) * i) for i, (_, c) in enumerate(cues))
    clips = b"".join(clip(i, 255 if c == MUSIC_CATEGORY else 0) for i, (_, c) in enumerate(cues))
    return (b"SDBK" + u16(46) + u16(43) + u16(0) + u32(0) + u32(0) + u8(1)
            + u16(len(cues)) + u16(0) + u16(0) + u16(len(cues)) + u8(1) + u16(len(cues)) + u16(len(cue_names)) + u16(0)
            + u32(head) + u32(NONE) + u32(names_at) + u32(NONE) + u32(NONE) + u32(NONE)
            + u32(banks_at) + u32(NONE) + u32(NONE) + u32(sounds_at) + BANK.ljust(64, b"\0")
            + simple + cue_names + BANK.ljust(64, b"\0") + sounds + clips)


def main():
    cues = [(n, DEFAULT) for n in SFX] + [(n, MUSIC_CATEGORY) for n in MUSIC]
    os.makedirs(OUT, exist_ok=True)
    for ext, data in (("xgs", xgs()), ("xwb", xwb(len(cues))), ("xsb", xsb(cues))):
        with open(os.path.join(OUT, "Detonator." + ext), "wb") as f:
            f.write(data)


if __name__ == "__main__":
    main()
