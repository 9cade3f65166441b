#!/usr/bin/env python3
"""Builds a message-group bundle for data/ from a plain list.

Usage: msggroup.py GROUP_ID ASSET_NAME < messages.tsv > bundle
Each input line is "<message id>\t<text>" ("\\n" in the text is a line break). The output is a
stand-in bundle (see README) holding one TextAsset, base64, in the layout that
src/Message/MessageManager.cs reads: header, info, id/offset index, zero-terminated UTF-8 texts.
"""
import base64, struct, sys

def build(group_id, messages):
    header_size, info_size, node_size = 16, 32, 8
    offset = header_size + info_size + node_size * len(messages)
    nodes, texts = b"", b""
    for msg_id, text in messages:
        nodes += struct.pack("<HHI", msg_id, 0, offset + len(texts))
        texts += text.encode("utf-8") + b"\0"
    info = struct.pack("<HHHHBBBBHBBB3x3I", info_size, len(messages), 0, group_id, 0, 0, 0, 0, 100, 0, 0, 0, 0, 0, 0)
    body = info + nodes + texts
    return b"MSGB" + struct.pack("<I2I", header_size + len(body), 0, 0) + body

def main():
    group_id, asset = int(sys.argv[1]), sys.argv[2]
    messages = []
    for line in sys.stdin.read().splitlines():
        if line.strip():
            msg_id, text = line.split("\t", 1)
            messages.append((int(msg_id), text.replace("\\n", "\n")))
    data = base64.b64encode(build(group_id, messages)).decode()
    sys.stdout.write("#bundle\n@asset %s TextAsset base64\n%s\n" % (asset, data))

if __name__ == "__main__":
    main()
