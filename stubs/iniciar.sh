#!/usr/bin/env bash
# Prepara esta máquina para uma execução do Suporte e inicia o servidor substituto (Servidor.exe)
# em 127.0.0.1:443: compila stubs/, gera FenmeVik.exe e ultravnc.zip (substitutos das ferramentas
# remotas), cria um certificado autoassinado para os hosts do programa, faz o Mono confiar nele e
# aponta config.suporte.example e downloads.suporte.example para 127.0.0.1 em /etc/hosts.
# Uso (como root): bash stubs/iniciar.sh   -> log em stubs/bin/servidor.log, pid em stubs/bin/servidor.pid
set -e
cd "$(dirname "$0")"
dotnet build Servidor/Servidor.csproj -o bin -nologo -v q
dotnet build FerramentaRemota/FerramentaRemota.csproj -o bin/ferramenta -nologo -v q

cp bin/ferramenta/FerramentaRemota.exe bin/dados/FenmeVik.exe
rm -rf bin/zip bin/dados/ultravnc.zip
mkdir -p bin/zip
cp bin/ferramenta/FerramentaRemota.exe bin/zip/winvnc.exe
printf '[Permissions]\n' > bin/zip/UltraVNC.ini
(cd bin/zip && python3 -m zipfile -c ../dados/ultravnc.zip winvnc.exe UltraVNC.ini)

if [ ! -f bin/certificado.pfx ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=localhost" \
        -addext "subjectAltName=DNS:localhost,DNS:config.suporte.example,DNS:downloads.suporte.example" \
        -keyout bin/chave.pem -out bin/certificado.pem 2>/dev/null
    openssl pkcs12 -export -in bin/certificado.pem -inkey bin/chave.pem -out bin/certificado.pfx -passout pass: \
        -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
fi
cert-sync --quiet --user bin/certificado.pem
grep -q "config.suporte.example" /etc/hosts || echo "127.0.0.1 config.suporte.example downloads.suporte.example" >> /etc/hosts

[ -f bin/servidor.pid ] && kill "$(cat bin/servidor.pid)" 2>/dev/null && sleep 1 || true
nohup mono bin/Servidor.exe bin/dados bin/certificado.pfx > bin/servidor.log 2>&1 &
echo $! > bin/servidor.pid
sleep 2
cat bin/servidor.log
