#!/bin/sh
# Stand-in for ssl\openssl.exe, the OpenSSL binary that ships beside Rsa.exe on Windows.
# It hands its arguments on to Debian's openssl, with the Windows '\' path separators turned into '/'.
for arg; do
    shift
    set -- "$@" "$(printf '%s' "$arg" | tr '\\' '/')"
done
exec openssl "$@"
