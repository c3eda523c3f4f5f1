#!/bin/sh
# Writes the manifest bundle "StreamingAssets" of the storage folder: one "hash <bundle> <md5 of its file>" line for
# each other bundle there, so a bundle changed on the server is the only one a patch downloads again (with the manifest).
# With --zones it first writes the "zones" bundles (the storage's, CachingDownload's bucket's and
# example/StreamingAssets') from src/Resources/tables/zone_table.csv: one "scene Assets/Scenes/Zones/<name>.unity" a zone.
set -e
here=$(cd "$(dirname "$0")" && pwd)
dir=$here/storage/v0/b/YOUR_PROJECT_ID.appspot.com/o/BundleAssets
if [ "$1" = --zones ]; then
  zones=$(tr -d '\r' < "$here/../../src/Resources/tables/zone_table.csv" | awk -F, '
    NR == 1 { for (i = 1; i <= NF; i++) if ($i == "name") c = i; print "bundle zones"; next }
    $c != "" && !seen[$c]++ { print "scene Assets/Scenes/Zones/" $c ".unity" }')
  for f in "$dir/zones" "$here/storage/v0/b/example-project.appspot.com/o/BundleAssets/zones" "$here/../../example/StreamingAssets/zones"; do
    mkdir -p "$(dirname "$f")"; printf '%s\n' "$zones" > "$f"
  done
fi
{ echo "bundle StreamingAssets"; echo "asset AssetBundleManifest"
  for f in "$dir"/*; do
    b=$(basename "$f"); [ "$b" = StreamingAssets ] || echo "hash $b $(md5sum < "$f" | cut -c1-32)"
  done; } > "$dir/StreamingAssets"
