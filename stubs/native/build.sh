#!/usr/bin/env bash
# Puts each library name that Pulse's bindings import into stubs/native/lib, where Pulse's build picks them up:
# the native stand-ins built from the C files here, and links to the Debian libraries that serve the other names.
set -e
cd "$(dirname "$0")"
mkdir -p lib
gcc -shared -fPIC -O2 -I/usr/include/freetype2 -o lib/libfreetype_ex.so freetype_ex.c -lfreetype
gcc -shared -fPIC -O2 -o lib/libzlib.so zlib_adapter.c -ldl
gcc -shared -fPIC -O2 -o lib/libOpenSLAndroid.so opensl_android.c -lpthread
gcc -shared -fPIC -O2 -o lib/libBinkAndroid.so bink_android.c
gcc -shared -fPIC -O2 -o lib/libvpxdecoder.so vpx_decoder.c -lvpx
# Tremor's name to libvorbisfile, whose ov_* entry points have the signatures that OggVorbisFile declares.
ln -sf "$(realpath -s "$(gcc -print-file-name=libvorbisfile.so.3)")" lib/libtremor.so
ln -sf "$(realpath -s "$(gcc -print-file-name=libwebp.so.7)")" lib/libwebp.so
ln -sf "$(realpath -s "$(gcc -print-file-name=libfreetype.so.6)")" lib/libfreetype.so
