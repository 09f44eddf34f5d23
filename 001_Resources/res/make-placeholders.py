#!/usr/bin/env python3
# Makes the blank placeholder art of 001_Resources (run once; the files it writes are committed).
# Every image is one plain colour; the art of the product is missing, nothing more.
# Usage: python3 make-placeholders.py   (writes res/images and res/icons for every image and icon
# that ../Resources.csproj embeds; the zone documents in res/xml are written by hand)
import os, re, struct, zlib

HERE = os.path.dirname(os.path.abspath(__file__))
COLOUR = (0xD4, 0xD0, 0xC8, 0xFF)
DEFAULT = (18, 18)  # a multiple of 3: frame and three-part images cut the image in thirds

# names the code asks for with a size in them
SIZES = {
	'EbtnLocal16.png': (16, 16), 'EbtnRemote16.png': (16, 16), 'EbtnRemoteFolder16Off.png': (16, 16),
	'EbtnLocal32.png': (32, 32), 'EbtnRemote32.png': (32, 32), 'EbtnRemote32Offline.png': (32, 32),
	'FrameMainWindow24.png': (24, 24), 'FrameMainWindow24Jalvetra.png': (24, 24),
	'Avatar100Mem05.png': (100, 100), 'Avatar100Mem06.png': (100, 100),
	'PUbckgrnd.png': (300, 90),  # the alert's background, drawn whole (PaintSimple) under its 300x90 window
}

def png(path, w, h):
	row = b'\x00' + bytes(COLOUR) * w
	def chunk(t, d):
		return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
	data = b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0)) \
		+ chunk(b'IDAT', zlib.compress(row * h, 9)) + chunk(b'IEND', b'')
	open(path, 'wb').write(data)

def ico(path, w=16, h=16):
	b, g, r, a = COLOUR[2], COLOUR[1], COLOUR[0], COLOUR[3]
	xor = bytes((b, g, r, a)) * (w * h)
	mask = b'\x00' * (((w + 31) // 32) * 4 * h)
	dib = struct.pack('<IiiHHIIiiII', 40, w, h * 2, 1, 32, 0, len(xor) + len(mask), 0, 0, 0, 0) + xor + mask
	data = struct.pack('<HHH', 0, 1, 1) + struct.pack('<BBBBHHII', w, h, 0, 0, 1, 32, len(dib), 6 + 16) + dib
	open(path, 'wb').write(data)

def main():
	# the names are those of the project file's EmbeddedResource lines under res/images and res/icons
	proj = open(os.path.join(HERE, '..', 'Resources.csproj')).read()
	names = re.findall(r'Include="res/(?:images|icons)/([^"]+)"', proj)
	for d in ('images', 'icons'):
		os.makedirs(os.path.join(HERE, d), exist_ok=True)
	for n in names:
		if n.endswith('.ico'):
			ico(os.path.join(HERE, 'icons', n))
		else:
			w, h = SHEETS.get(n, SIZES.get(n, DEFAULT))
			png(os.path.join(HERE, 'images', n), w, h)

# the sheets named by the zone documents (res/xml): each as large as the zones it holds
SHEETS = {
	'ScrollBarHorizontal.png': (112, 64), 'ScrollBarVertical.png': (112, 64),
	'ShareNavBarBckgrnd.png': (54, 24), 'checkbox.png': (52, 13),
	'vsplit.png': (12, 24), 'hsplit.png': (24, 12),
	'slider.png': (36, 12), 'sliderball.png': (48, 12),
	'MainWindowUserSearchArea.png': (54, 32), 'ShareWindowTabs.png': (110, 24),
}

main()
