#!/usr/bin/env python3
"""Writes Content/*.xnb for MonoGame 3.8 DesktopGL: the plain white placeholder textures and the
GLSL effects (Refraction, and BloomComponent's BloomExtract, GaussianBlur, BloomCombine).
Run: python3 tools/make_content.py   (the fonts are made by tools/fonts/make_fonts.sh)"""
import os, struct, zlib

OUT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Content")

# name: (width, height); every texture is opaque white, SurfaceFormat.Color, one mip level
TEXTURES = {
    "tutorial1": (1024, 256), "tutorial2": (1024, 256),
    "corner1": (512, 512), "corner2": (512, 512),
    "ui_circle512": (512, 512), "ui_circle128": (128, 128),
    "enemy_snowball1": (128, 128), "enemy_snowball1h": (128, 128), "enemy_snowball1n": (128, 128),
    "enemy_icecube1": (128, 128), "enemy_icecube1h": (128, 128), "enemy_icecube1n": (128, 128),
    "enemy_shell2": (128, 128), "enemy_shell2h": (128, 128), "enemy_shell2n": (128, 128),
    "enemy_burst1": (128, 128), "enemy_burst1h": (128, 128), "enemy_burst1n": (128, 128),
    "ui_box128": (128, 128), "ui_boxgradient128": (128, 128),
    "ui_boxgradient2": (128, 128), "ui_boxgradient3": (128, 128),
    "gradient_circle_mid": (256, 256), "ui_ring_gradient2": (256, 256), "ui_ring_inverted2": (256, 256),
    "player_fireball1": (128, 128), "player_fireball1h": (128, 128), "player_fireball1n": (128, 128),
    "item_blackhole1": (256, 256), "item_blackhole1h": (256, 256), "item_blackhole1n": (256, 256),
    "hot_streak1": (128, 32), "fx_hot_spark1": (64, 64), "ice_streak1": (128, 32), "ice_streak1n": (128, 32),
    "fx_ice_shard1": (256, 64), "fx_ice_shard1n": (256, 64),
    "fx_burst1": (128, 128), "fx_beam1": (128, 128), "fx_explosion1": (256, 256),
    "fx_ring3": (256, 256), "fx_ring4": (256, 256),
    "radian_logo1": (256, 256), "radian_logo2": (256, 256), "rg_logo2": (256, 256),
    "brivolors_title1": (512, 128), "brivolors_title2": (512, 128),
    "fireball_logo1": (512, 128), "fireball_logo2": (512, 128), "fireball_logo3": (512, 128),
    "fireball_logo4": (512, 128), "fireball_logo5": (512, 128),
    "bg_gradient2": (1024, 1024), "bg_gradient1": (512, 512),
    "ui_pill_1w2h": (64, 128), "ui_pill_1w4h": (64, 256), "ui_pill_1w4h_outline": (64, 256),
    "ui_pill_1w8h": (64, 512), "ui_pill_1w8h_outline": (64, 512), "ui_pill_1w32h": (32, 1024),
}

# name: (float parameters as (name, columns), extra sampler parameter or None, pixel shader).
# Each effect keeps SpriteBatch's vertex shader; ps_s0 is the sprite's texture, its floats are one
# vec4 register each in the constant buffer ps_uniforms_vec4.
HEAD = "uniform sampler2D ps_s0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n"
EFFECTS = {
    "Refraction": ([], None, HEAD + """void main() { gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor; }
"""),
    "BloomExtract": ([("BloomThreshold", 1)], None, HEAD + """uniform vec4 ps_uniforms_vec4[1];
void main() {
    float t = ps_uniforms_vec4[0].x;
    gl_FragColor = clamp((texture2D(ps_s0, vTexCoord0.xy) - t) / (1.0 - t), 0.0, 1.0);
}
"""),
    "GaussianBlur": ([("Offset", 2), ("BlurAmount", 1)], None, HEAD + """uniform vec4 ps_uniforms_vec4[2];
void main() {
    float s = ps_uniforms_vec4[1].x;
    vec4 sum = vec4(0.0);
    float total = 0.0;
    for (int i = -7; i <= 7; i++) {
        float w = exp(-float(i * i) / (2.0 * s * s));
        sum += texture2D(ps_s0, vTexCoord0.xy + ps_uniforms_vec4[0].xy * float(i)) * w;
        total += w;
    }
    gl_FragColor = sum / total;
}
"""),
    "BloomCombine": ([("BloomIntensity", 1), ("BaseIntensity", 1), ("BloomSaturation", 1),
                      ("BaseSaturation", 1), ("BrightnessOverload", 1)], "BaseTexture", HEAD + """uniform sampler2D ps_s1;
uniform vec4 ps_uniforms_vec4[5];
vec3 saturation(vec3 c, float s) { return mix(vec3(dot(c, vec3(0.3, 0.59, 0.11))), c, s); }
void main() {
    vec3 bloom = saturation(texture2D(ps_s0, vTexCoord0.xy).rgb, ps_uniforms_vec4[2].x) * ps_uniforms_vec4[0].x;
    vec3 base = saturation(texture2D(ps_s1, vTexCoord0.xy).rgb, ps_uniforms_vec4[3].x) * ps_uniforms_vec4[1].x;
    base *= 1.0 - clamp(bloom, 0.0, 1.0);
    gl_FragColor = vec4(mix(base + bloom, vec3(1.0), ps_uniforms_vec4[4].x), 1.0);
}
"""),
}


def string(s):  # .NET BinaryWriter string: 7-bit encoded length, then the bytes
    b, n, out = s.encode(), len(s.encode()), bytearray()
    while n >= 0x80:
        out.append(n & 0x7F | 0x80)
        n >>= 7
    return bytes(out) + bytes([n]) + b


def lz4(data):  # LZ4 block: the data's trailing run of one byte becomes one match (the last 5 bytes stay literal)
    run = len(data) - len(data.rstrip(data[-1:]))
    lit, match = data[:len(data) - run + 1], run - 6
    more = lambda n: b"\xff" * ((n - 15) // 255) + bytes([(n - 15) % 255]) if n >= 15 else b""
    return (bytes([min(len(lit), 15) << 4 | min(match - 4, 15)]) + more(len(lit)) + lit
            + struct.pack("<H", 1) + more(match - 4) + bytes([5 << 4]) + data[-5:])


def write_xnb(name, reader, body, packed):
    # XNB version 5 for DesktopGL ('d'), HiDef; one type reader, no shared resources, then the object
    data = b"\x01" + string("Microsoft.Xna.Framework.Content." + reader) + struct.pack("<i", 0) + b"\x00\x01" + body
    if packed:  # flag 0x40: the unpacked size, then one LZ4 block
        data = struct.pack("<i", len(data)) + lz4(data)
    with open(os.path.join(OUT, name + ".xnb"), "wb") as f:
        f.write(b"XNBd\x05" + bytes([0x41 if packed else 0x01]) + struct.pack("<i", 10 + len(data)) + data)


def effect(floats, sampler, glsl):  # MGFX 10 for OpenGL, in the order MonoGame's Effect.ReadEffect reads it
    params = b"".join(bytes([0 if n == 1 else 1, 3]) + string(p) + string("") + struct.pack("<iBBii", 0, 1, n, 0, 0)
                      + struct.pack("<%df" % n, *[0.0] * n) for p, n in floats)
    samplers = ["Texture"] + ([sampler] if sampler else [])
    params += b"".join(b"\x03\x07" + string(p) + string("") + struct.pack("<iBBii", 0, 0, 0, 0, 0) for p in samplers)
    cbuffer = (struct.pack("<i", 1) + string("ps_uniforms_vec4") + struct.pack("<hi", 16 * len(floats), len(floats))
               + b"".join(struct.pack("<iH", i, 16 * i) for i in range(len(floats)))) if floats else struct.pack("<i", 0)
    shader = (struct.pack("<i?i", 1, False, len(glsl)) + glsl.encode() + bytes([len(samplers)])
              + b"".join(struct.pack("<BBB?", 0, i, i, False) + string("ps_s%d" % i) + bytes([len(floats) + i])
                         for i in range(len(samplers)))
              + (b"\x01\x00" if floats else b"\x00") + b"\x00")
    technique = struct.pack("<i", 1) + string("Technique1") + struct.pack("<ii", 0, 1) + string("Pass1") \
        + struct.pack("<iii???", 0, -1, 0, False, False, False)
    key = zlib.crc32(glsl.encode()) - (1 << 31)  # the device caches effects by this key
    return (b"MGFX\x0a\x00" + struct.pack("<i", key) + cbuffer + shader
            + struct.pack("<i", len(floats) + len(samplers)) + params + technique + b"MGFX")


for name, (w, h) in TEXTURES.items():
    write_xnb(name, "Texture2DReader", struct.pack("<iiiii", 0, w, h, 1, w * h * 4) + b"\xff" * (w * h * 4), True)
for name, (floats, sampler, glsl) in EFFECTS.items():
    mgfx = effect(floats, sampler, glsl)
    write_xnb(name, "EffectReader", struct.pack("<i", len(mgfx)) + mgfx, False)
