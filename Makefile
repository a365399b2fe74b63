EXE = src/LStatus2024/bin/Debug/LStatus2024.exe
# The stand-in license server (stubs/lserv.py) on the sample store, in the background while the
# recipe's next command runs.
SERVER = python3 stubs/lserv.py stubs/licenses.txt & server=$$!; sleep 1

all:
	xbuild /nologo /verbosity:minimal src/LStatus2024/LStatus2024.csproj
	gcc -shared -fPIC -Wall -o src/LStatus2024/bin/Debug/librms_legw.so stubs/rms_legw.c

test: all
	$(SERVER); xvfb-run -a dotnet test tests/LStatus2024.Tests; status=$$?; kill $$server; exit $$status

run: all
	$(SERVER); mono $(EXE); kill $$server

.PHONY: all test run
