#!/bin/sh
# 用 gcc 编译身份证阅读器与指纹采集器的替身库，输出到指定目录（ReaderApp 可执行文件所在目录）
# 用法：stubs/native/build.sh src/ReaderApp/bin/Debug/net10.0
set -e
out="${1:?output folder}"
src="$(dirname "$0")"
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/termb.dll" "$src/termb.c"
gcc -shared -fPIC -O2 -o "$out/fingerprintDLL.dll" "$src/fingerprint.c"
