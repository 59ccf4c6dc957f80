#!/usr/bin/env bash
# Builds the native stand-ins in stubs/native into stubs/native/lib, where Pulse's build picks them up.
set -e
cd "$(dirname "$0")"
mkdir -p lib
gcc -shared -fPIC -O2 -I/usr/include/freetype2 -o lib/libfreetype_ex.so freetype_ex.c -lfreetype
gcc -shared -fPIC -O2 -o lib/libzlib.so zlib_adapter.c -ldl
gcc -shared -fPIC -O2 -o lib/libOpenSLAndroid.so opensl_android.c -lpthread
gcc -shared -fPIC -O2 -o lib/libBinkAndroid.so bink_android.c
gcc -shared -fPIC -O2 -o lib/libvpxdecoder.so vpx_decoder.c -lvpx
