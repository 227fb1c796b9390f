#!/usr/bin/env python3
"""Makes the placeholder content the game loads (the real art, sound, fonts, effects and videos are not in
the repository), and the plain level table levels/pL1.

    python3 make_placeholders.py [path/to/assets.tsv]     (default: ../shared/assets.tsv beside the repository)

Every name in assets.tsv gets an .xnb for MonoGame 3.8 DesktopGL, but the XACT files (XACT below):
  Texture2D    a 1x1 transparent image
  SoundEffect  50 ms of 16-bit mono silence
  Effect       MGFX v10 for OpenGL: one sprite pass-through pixel shader (texture * vertex colour), with the
               techniques and parameters the game's code sets on it (EFFECTS below)
  SpriteFont   DejaVu (fonts-dejavu) at the size the name suggests, built by MonoGame's content builder:
               dotnet tool install dotnet-mgcb --version 3.8.3 --tool-path /tmp/mgcb; MGCB=/tmp/mgcb/mgcb
  Video        a tiny .xnb read by stubs/Video.cs (duration in ms, frames per second): a blank video
  List<Level>  levels/pL1.xnb naming levels/pL1.txt, read by QuabeTo.LevelReader with Level.InitializeFromFile
  XACT         the files MonoGame's AudioEngine, WaveBank and SoundBank read: global settings with the categories
               Music and Sounds; each wave bank one 50 ms silence; each sound bank a cue for every name that
               GameAudio.Initialize assigns, playing that silence (the music cues and the level pulse in a loop)
"""
import os, re, shutil, struct, subprocess, sys, tempfile, zlib

HERE = os.path.dirname(os.path.abspath(__file__))
ASSETS = sys.argv[1] if len(sys.argv) > 1 else os.path.join(HERE, "..", "..", "..", "shared", "assets.tsv")


def uleb(n):
    out = b""
    while True:
        b, n = n & 0x7F, n >> 7
        out += bytes([b | (0x80 if n else 0)])
        if not n:
            return out


def string(s):
    s = s.encode("utf-8")
    return uleb(len(s)) + s


def i32(*v):
    return struct.pack("<%di" % len(v), *v)


def xnb(reader, data):
    """An uncompressed DesktopGL .xnb holding one object of the given reader's type."""
    body = uleb(1) + string(reader) + i32(0) + uleb(0) + uleb(1) + data
    return b"XNBd" + bytes([5, 0]) + struct.pack("<I", 10 + len(body)) + body


def texture():
    return xnb("Microsoft.Xna.Framework.Content.Texture2DReader", i32(0, 1, 1, 1, 4) + bytes(4))


def sound(rate=22050, ms=50):
    samples = rate * ms // 1000
    fmt = struct.pack("<HHIIHHH", 1, 1, rate, rate * 2, 2, 16, 0)
    return xnb("Microsoft.Xna.Framework.Content.SoundEffectReader",
               i32(len(fmt)) + fmt + i32(samples * 2) + bytes(samples * 2) + i32(0, samples, ms))


# Sprite pixel shader as mgfxc writes it for OpenGL; SpriteBatch's own vertex shader stays in place.
PIXEL_SHADER = b"""#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
#define ps_v0 vFrontColor
varying vec4 vTexCoord0;
#define ps_t0 vTexCoord0
#define ps_oC0 gl_FragColor

void main()
{
	ps_oC0 = texture2D(ps_s0, ps_t0.xy) * ps_v0;
}
"""

# effect: ([techniques], [(parameter, kind)]); kinds: float, float4, bool, texture.
EFFECTS = {
    "effects/GreenScreenEffect": (["GreenScreen", "GreenScreenStencil"],
                                  [(p, "float") for p in ("xMinR", "xMaxR", "xMinG", "xMaxG", "xMinB", "xMaxB", "xAlphaFactor")]
                                  + [("StencilTexture", "texture")]),
    "effects/breathing": (["Breathing"], []),
    "effects/glitch": (["Glitch"], [("time", "float"), ("glitchyness", "float"), ("glitchColor", "float4"), ("isPrey", "bool")]),
    "effects/pictureEffect": (["Dissolve", "CleanEdges"], [("DissolveTexture", "texture"), ("xAlphafactor", "float")]),
    "effects/schematicGlitch": (["HorizGlitch"], [("time", "float"), ("xGlitchFactor", "float"), ("xIsPopping", "bool")]),
}
KINDS = {  # class, type, rows, columns, default data
    "float": (0, 3, 1, 1, struct.pack("<f", 0)),
    "float4": (1, 3, 1, 4, struct.pack("<4f", 0, 0, 0, 0)),
    "bool": (0, 1, 1, 1, i32(0)),
    "texture": (3, 7, 0, 0, b""),
}


def effect(name):
    techniques, params = EFFECTS[name]
    params = [("Texture", "texture")] + params
    out = i32(0)                                                   # constant buffers
    out += i32(1) + b"\0" + i32(len(PIXEL_SHADER)) + PIXEL_SHADER  # one pixel shader
    out += bytes([1, 0, 0, 0, 0]) + string("ps_s0") + bytes([0])   # its sampler, bound to parameter 0 (Texture)
    out += bytes([0, 0])                                           # no constant buffers, no attributes
    out += i32(len(params))
    for pname, kind in params:
        cls, typ, rows, cols, data = KINDS[kind]
        out += bytes([cls, typ]) + string(pname) + string("") + i32(0) + bytes([rows, cols]) + i32(0, 0) + data
    out += i32(len(techniques))
    for t in techniques:  # one pass: no vertex shader, pixel shader 0, no state objects
        out += string(t) + i32(0) + i32(1) + string("") + i32(0) + i32(-1, 0) + bytes(3)
    key = zlib.crc32(name.encode()) & 0x7FFFFFFF                   # effects are cached by this key
    mgfx = b"MGFX" + bytes([10, 0]) + i32(key) + out + b"MGFX"
    return xnb("Microsoft.Xna.Framework.Content.EffectReader", i32(len(mgfx)) + mgfx)


# font: (file under /usr/share/fonts/truetype/dejavu, size, spacing)
FONTS = {
    "fonts/Futura34": ("DejaVuSans.ttf", 34, 0), "fonts/Futura36Bold": ("DejaVuSans-Bold.ttf", 36, 0),
    "fonts/Futura48": ("DejaVuSans.ttf", 48, 0), "fonts/NuSchoolMilitia": ("DejaVuSans-Bold.ttf", 20, 0),
    "fonts/NuSchoolMil16": ("DejaVuSans-Bold.ttf", 16, 0), "fonts/NuSchoolMil18": ("DejaVuSans-Bold.ttf", 18, 0),
    "fonts/NuSchoolMil19Wide": ("DejaVuSans-Bold.ttf", 19, 2), "fonts/NuSchoolMil22": ("DejaVuSans-Bold.ttf", 22, 0),
    "fonts/NuSchoolMil60": ("DejaVuSans-Bold.ttf", 60, 0), "fonts/NuSchoolMil62Wide": ("DejaVuSans-Bold.ttf", 62, 4),
    "fonts/menufont": ("DejaVuSans.ttf", 18, 0), "fonts/menufont24": ("DejaVuSans.ttf", 24, 0),
    "fonts/ocraStd": ("DejaVuSansMono.ttf", 14, 0), "fonts/ocraStd16": ("DejaVuSansMono.ttf", 16, 0),
    "fonts/ocraStd18": ("DejaVuSansMono.ttf", 18, 0), "fonts/terminalFont": ("DejaVuSansMono.ttf", 14, 0),
    "fonts/puzzleFail": ("DejaVuSans-Bold.ttf", 28, 0), "fonts/scorecounter": ("DejaVuSans-Bold.ttf", 24, 0),
}
SPRITEFONT = """<?xml version="1.0" encoding="utf-8"?>
<XnaContent xmlns:Graphics="Microsoft.Xna.Framework.Content.Pipeline.Graphics">
  <Asset Type="Graphics:FontDescription">
    <FontName>/usr/share/fonts/truetype/dejavu/%s</FontName>
    <Size>%d</Size>
    <Spacing>%d</Spacing>
    <UseKerning>true</UseKerning>
    <Style>Regular</Style>
    <DefaultCharacter>*</DefaultCharacter>
    <CharacterRegions><CharacterRegion><Start>&#32;</Start><End>&#126;</End></CharacterRegion></CharacterRegions>
  </Asset>
</XnaContent>
"""


def build_fonts(names):
    tmp = tempfile.mkdtemp()
    try:
        args = [os.environ.get("MGCB", "mgcb"), "/platform:DesktopGL", "/outputDir:" + tmp + "/out",
                "/intermediateDir:" + tmp + "/obj", "/importer:FontDescriptionImporter", "/processor:FontDescriptionProcessor"]
        for name in names:
            src = os.path.join(tmp, "src", name + ".spritefont")
            os.makedirs(os.path.dirname(src), exist_ok=True)
            with open(src, "w") as f:
                f.write(SPRITEFONT % FONTS[name])
            args.append("/build:" + name + ".spritefont")
        subprocess.run(args, check=True, cwd=tmp + "/src", stdout=subprocess.DEVNULL)
        for name in names:
            os.makedirs(os.path.dirname(os.path.join(HERE, name)), exist_ok=True)
            shutil.copyfile(os.path.join(tmp, "out", name + ".xnb"), os.path.join(HERE, name + ".xnb"))
    finally:
        shutil.rmtree(tmp)


# Video lengths in seconds: long enough to see, short enough not to hold anyone up.
def video(name):
    seconds = 2 if "/transitions/" in name else 5 if ("intro" in name or "ENDING" in name or "/tutorials/" in name) else 3
    return xnb("CircuitGame.VideoReader, CircuitGame", i32(seconds * 1000) + struct.pack("<f", 30))


# Board sizes the game has board data for (Board.SetBoardData); the tiles sit at x 1..w-3, y 1..h-3.
SIZES = [(8, 5), (10, 6), (12, 7), (13, 8)]


def level_table(count=163):
    """Each level: cross tiles (type 4) with the source at (1,1), and in the last corner a dead end
    (type 3) turned away from the circuit (rotation 1 = right), which the player turns back to win.
    Every third level has a slow basic spider on the top border. The score is the energy left of
    the 250 the bar starts with, so gold (200) and silver (150) are within reach."""
    lines = []
    for n in range(1, count + 1):
        w, h = SIZES[(n - 1) % len(SIZES)]
        rows = [[""] * w for _ in range(h)]
        rows[0][0] = rows[0][w - 1] = rows[h - 1][0] = rows[h - 1][w - 1] = "x"
        for y in range(1, h - 2):
            for x in range(1, w - 2):
                rows[y][x] = "t40b"
        rows[1][1] = "t40bs"
        rows[h - 3][w - 3] = "t31b"
        if n % 3 == 0:
            rows[0][2] = "s01b100_010_00"
        lines += ["\t".join(r) for r in rows]
        lines += ["da\tLevel %d" % n, "db\tEnergize every tile: turn the dead end in the corner back into the circuit.",
                  "ls\tlife3\tgold200\tsilver150"]
    return "\n".join(lines) + "\n"


# XACT: the layouts of XNA 4.0's XACT 3 files (settings 42, wave bank 46, sound bank 43), as MonoGame reads them.
VOLUME_0DB = 0xB4
# The sounds are authored at -6.2 dB (x0.49): the game turns its categories up to 2 (+6 dB), and MonoGame throws
# when SoundEffect.MasterVolume is set while a sound it took back from XACT still holds a volume over 1.
SOUND_VOLUME = 0x7E
CATEGORIES = ["Music", "Sounds"]
BANKS = {  # sound bank: (its wave bank, the category of its sounds, the assignments it holds in GameAudio.cs)
    "Audio/BGMbank.xsb": ("BGMwaves", 0, "BGMassignments"),
    "Audio/SFXbank.xsb": ("SFXwaves", 1, "SFXassignments"),
}
LOOPED = {"energyflowing2PCM"}  # SFXtracks.REPEATINGpulse; every music cue loops too


def xact_settings():
    names = b"".join(c.encode() + b"\0" for c in CATEGORIES)
    cats = b"".join(struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0xFFFF, VOLUME_0DB, 0x03 if c == "Music" else 0x02)
                    for c in CATEGORIES)
    head = 77                                       # no variables, RPC curves or DSP presets
    offsets = [head, head + len(cats), 0, 0, 0, 0, head + len(cats), head + len(cats) + len(names), 0, 0, 0]
    return (b"XGSF" + struct.pack("<HHHIIB", 46, 42, 0, 0, 0, 1) + struct.pack("<7H", len(CATEGORIES), 0, 0, 0, 0, 0, 0)
            + struct.pack("<11I", *offsets) + cats + names)


def xact_wave_bank(name, rate=22050, ms=50):
    samples = rate * ms // 1000
    data = bytes(samples * 2)                       # 16-bit mono PCM silence
    fmt = 0 | 1 << 2 | rate << 5 | 2 << 23 | 1 << 31  # PCM, 1 channel, rate, block align 2, 16 bits
    bank = struct.pack("<ii", 0, 1) + name.encode().ljust(64, b"\0") + struct.pack("<iiiiq", 24, 64, 4, 0, 0)
    entry = struct.pack("<IIiiii", samples << 4, fmt, 0, len(data), 0, 0)
    meta, waves = 52 + len(bank), 52 + len(bank) + len(entry)
    segments = [(52, len(bank)), (meta, len(entry)), (0, 0), (0, 0), (waves, len(data))]
    return b"WBND" + struct.pack("<ii", 46, 44) + b"".join(struct.pack("<ii", *sg) for sg in segments) + bank + entry + data


def xact_sound_bank(name, bank_name, source):
    wave_bank, category, assignments = BANKS[name]
    cues = sorted(set(re.findall(assignments + r'\.Add\(\s*\w+\.\w+,\s*"([^"]+)"', source)))
    cue_names = b"".join(c.encode() + b"\0" for c in cues)
    bank_names = 74 + 64                            # header, then the bank's own name
    simple_cues = bank_names + 64
    sounds = simple_cues + 5 * len(cues)
    table, body = b"", b""
    for cue in cues:
        offset = sounds + len(body)
        table += struct.pack("<BI", 0x04, offset)
        if category == 0 or cue in LOOPED:          # a complex sound: one clip, one play-wave event looping forever
            clip = offset + 10 + 9
            body += struct.pack("<BHBhBHB", 0x01, category, SOUND_VOLUME, 0, 0, 10, 1)
            body += struct.pack("<BIHH", VOLUME_0DB, clip, 0, 0)
            body += struct.pack("<BIHBBHBBHH", 1, 1, 0, 0, 0, 0, 0, 255, 0, 0)
        else:                                       # a simple sound: wave 0 of wave bank 0
            body += struct.pack("<BHBhBHHB", 0x00, category, SOUND_VOLUME, 0, 0, 12, 0, 0)
    names_at = sounds + len(body)
    header = (b"SDBK" + struct.pack("<HHHIIB", 46, 43, 0, 0, 0, 1)
              + struct.pack("<HHHHBHHH", len(cues), 0, 0, len(cues), 1, len(cues), len(cue_names), 0)
              + struct.pack("<10I", simple_cues, 0, names_at, 0, 0, 0, bank_names, 0, 0, sounds))
    return header + bank_name.encode().ljust(64, b"\0") + wave_bank.encode().ljust(64, b"\0") + table + body + cue_names


def xact(name):
    bank_name, ext = os.path.splitext(os.path.basename(name))
    if ext == ".xgs":
        return xact_settings()
    if ext == ".xwb":
        return xact_wave_bank(bank_name)
    with open(os.path.join(HERE, "..", "src", "GameAudio.cs")) as f:
        return xact_sound_bank(name, bank_name, f.read())


def write(name, data):
    path = os.path.join(HERE, name)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


def main():
    fonts = []
    with open(ASSETS) as f:
        for line in f:
            if line.startswith("#"):
                continue
            kind, name = line.split("\t")[:2]
            if kind == "Texture2D":
                write(name + ".xnb", texture())
            elif kind == "SoundEffect":
                write(name + ".xnb", sound())
            elif kind == "Effect":
                write(name + ".xnb", effect(name))
            elif kind == "SpriteFont":
                fonts.append(name)
            elif kind == "Video":
                write(name + ".xnb", video(name))
            elif kind == "XACT file":
                write(name, xact(name))
            elif kind == "List<Level>":
                write(name + ".txt", level_table().encode())
                write(name + ".xnb", xnb("QuabeTo.LevelReader, CircuitGame", string(os.path.basename(name) + ".txt")))
    # Loaded by the game but not in assets.tsv (CircuitGame.GetAssetNameList, ExampleGame).
    write("tutorials/tutorial_dialog_box_bg.xnb", texture())
    build_fonts(fonts)


if __name__ == "__main__":
    main()
