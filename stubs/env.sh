# Sourced by test.sh and start.sh from the checkout's top folder: builds the program and the
# stand-ins and sets what the program needs to find them here.
dotnet build --nologo -v q stubs/V6Server
mkdir -p stubs/kernel32/bin
gcc -shared -fPIC -O2 -o stubs/kernel32/bin/libkernel32.so stubs/kernel32/kernel32.c
export PATH="$PWD/stubs/bin:$PATH"
export LD_PRELOAD="$PWD/stubs/kernel32/bin/libkernel32.so"
export MONO_IOMAP=all
