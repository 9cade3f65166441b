#!/usr/bin/env python3
"""Writes data/downloadmanifest: every bundle under data/ that the game downloads.

Run from the repository root after adding or changing a bundle. Built-in bundles (listed in
AssetBundleFileConfig._buildinAssetBundleFiles) and the manifests themselves are left out; each
line is "<bundle> <hash>", the hash being the MD5 of the file, as AssetBundleManifest reads it.
"""
import hashlib, os, re

ROOT = "data"
config = open("src/Kpi/KpiManager.cs", encoding="utf-8").read()
names = dict(re.findall(r'(_\w+)\s*=\s*"([^"]+)";', config))
block = config[config.index("_buildinAssetBundleFiles"):]
block = block[:block.index("};")]
buildin = {names.get(tok, tok) + (".unity3d" if ext else "")
           for tok, ext in re.findall(r'(_\w+)( \+ _filenameExtension)?', block) if tok != "_buildinAssetBundleFiles"}
buildin |= set(re.findall(r'"([^"]+\.unity3d)"', block))

lines = []
for folder, _, files in os.walk(ROOT):
    for name in files:
        path = os.path.relpath(os.path.join(folder, name), ROOT).replace(os.sep, "/")
        if not path.endswith(".unity3d") or path in buildin:
            continue
        digest = hashlib.md5(open(os.path.join(folder, name), "rb").read()).hexdigest()
        lines.append("%s %s" % (path, digest))
with open(os.path.join(ROOT, "downloadmanifest"), "w") as out:
    out.write("#bundle\n@asset assetbundlemanifest AssetBundleManifest\n" + "\n".join(sorted(lines)) + "\n")
