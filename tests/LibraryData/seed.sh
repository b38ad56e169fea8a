#!/bin/sh
# Seeds the Parse stand-in's store under DATA with one StoryResourcesAndroid row: the book fox_crow (not
# bundled), its meta and content zips as file:// ParseFiles. Usage: seed.sh DATA [badsum]
# (badsum: the content checksum is wrong, so the book must not install).
here=$(cd "$(dirname "$0")" && pwd)
meta=$(md5sum "$here/fox_crow_meta.zip" | cut -d' ' -f1)
book=$(md5sum "$here/fox_crow.zip" | cut -d' ' -f1)
[ "$2" = badsum ] && book=00000000000000000000000000000000
mkdir -p "$1/ParseStore"
cat > "$1/ParseStore/StoryResourcesAndroid.json" <<JSON
[{"objectId": "foxcrow001", "createdAt": "2024-02-01T00:00:00.000Z", "updatedAt": "2024-02-01T00:00:00.000Z",
  "BookCode": "fox_crow", "Status": "active", "min_app_version": "1.0", "MetaVersion": 1, "BookIndex": 1, "PageIndex": 2,
  "MetaChecksum": "$meta", "BookChecksum": "$book",
  "MetaContent": {"__type": "File", "name": "fox_crow_meta.zip", "url": "file://$here/fox_crow_meta.zip"},
  "BookContent": {"__type": "File", "name": "fox_crow.zip", "url": "file://$here/fox_crow.zip"}}]
JSON
