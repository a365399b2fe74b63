EXE = src/LStatus2024/bin/Debug/LStatus2024.exe

all:
	xbuild /nologo /verbosity:minimal src/LStatus2024/LStatus2024.csproj

test: all
	xvfb-run -a dotnet test tests/LStatus2024.Tests

run: all
	mono $(EXE)

.PHONY: all test run
