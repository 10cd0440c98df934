#!/bin/sh
# Makes a policy cab from a policy JSON file for tests, signed with a throwaway certificate:
#   make-policy.sh <policy.json> <out.cab> <signer-dir> [organisation | -]
# The signer's certificate (cert.pem, key.pem) is made in <signer-dir> when missing, for the
# organisation given (default Example Vendor Ltd.); "-" leaves the cab unsigned.
set -e
json=$1; out=$2; dir=$3; org=${4:-Example Vendor Ltd.}
tmp=$(mktemp -d)
rm -f "$out"
cp "$json" "$tmp/policy.json"
(cd "$tmp" && gcab -c -n policy.cab policy.json)
if [ "$org" = "-" ]; then
  cp "$tmp/policy.cab" "$out"
else
  mkdir -p "$dir"
  [ -f "$dir/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -keyout "$dir/key.pem" -out "$dir/cert.pem" \
    -days 30 -subj "/CN=Policy Signing/O=$org" 2>/dev/null
  osslsigncode sign -certs "$dir/cert.pem" -key "$dir/key.pem" -in "$tmp/policy.cab" -out "$out" >/dev/null
fi
rm -rf "$tmp"
