/*
 * Loads message archives called groups through asset bundles, parses each into a table of message
 * IDs and byte offsets, and turns a message ID into display text. LoadGroup starts a TaskWorker
 * coroutine that waits for the bundle, decrypts it when TBcrypto reports it encrypted, builds a
 * MessageGroup and registers it in _group. Repeated loads and UnloadGroup calls move a per-group
 * reference count. GetMessage finds a registered group that holds the ID, seeks to its offset and
 * copies bytes into a fixed 512-byte buffer, expanding control codes into literal text,
 * placeholder tokens or bracketed tags and recording ruby spans in _ruby. CreateInstance must run
 * before GetMessage, because it allocates those buffers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using brivovio;
using Message;

namespace Message
{
    /// <summary>
    /// Source/Message/Inc/MessageBase.h の内容
    /// </summary>
    #region *** メッセージアーカイブ構造 ***
    public struct Header
    {
        /// <summary>
        /// Filled by BinaryReader.ReadChar, which decodes with the reader's encoding (UTF-8 by
        /// default), so each ASCII character consumes one byte.
        /// </summary>
        public char[] id;
        public uint size;
        public uint[] pad;		//u32	pad[2];

        /// <summary>
        /// Reads the fields in declared order from the current stream position and reallocates both
        /// arrays on every call.
        /// </summary>
        public void Attacth(BinaryReader bin)
        {
            id = new char[4];
            pad = new uint[2];

            id[0] = bin.ReadChar();
            id[1] = bin.ReadChar();
            id[2] = bin.ReadChar();
            id[3] = bin.ReadChar();

            size = bin.ReadUInt32();

            pad[0] = bin.ReadUInt32();
            pad[1] = bin.ReadUInt32();
        }
    }
    /// <summary>
    /// Group-wide settings that follow the header; MessageGroup uses messagesize as the number of
    /// MsgNode records and exposes grouoID through GetGroupId.
    /// </summary>
    public struct Info
    {
        public ushort size;
        public ushort messagesize;
        public ushort fontcount;
        public ushort grouoID;

        public byte lang;
        public byte code;
        public byte defSpacing;
        public byte defLineHeight;

        public ushort defScale;
        public byte defFontID;
        public byte defRubyFontID;

        public byte endian;
        public byte[] pad;		//u8	pad[3]
        public uint[] rev;		//u32	rev[3]

        /// <summary>
        /// Consumes 32 bytes: four ushorts, four bytes, one ushort, three single bytes, three pad
        /// bytes, then three uints, in field order.
        /// </summary>
        public void Attacth(BinaryReader bin)
        {
            pad = new byte[3];
            rev = new uint[3];

            size = bin.ReadUInt16();
            messagesize = bin.ReadUInt16();
            fontcount = bin.ReadUInt16();
            grouoID = bin.ReadUInt16();

            lang = bin.ReadByte();
            code = bin.ReadByte();
            defSpacing = bin.ReadByte();
            defLineHeight = bin.ReadByte();

            defScale = bin.ReadUInt16();
            defFontID = bin.ReadByte();
            defRubyFontID = bin.ReadByte();

            endian = bin.ReadByte();
            pad[0] = bin.ReadByte();
            pad[1] = bin.ReadByte();
            pad[2] = bin.ReadByte();

            rev[0] = bin.ReadUInt32();
            rev[1] = bin.ReadUInt32();
            rev[2] = bin.ReadUInt32();
        }
    }
    /// <summary>
    /// One index entry; offset counts from the start of the whole archive, because ReadBuffer seeks
    /// to it with SeekOrigin.Begin on a stream over the full data.
    /// </summary>
    public struct MsgNode
    {
        public ushort msgID;
        public ushort width;
        public uint offset;

        /// <summary>
        /// Consumes 8 bytes per entry.
        /// </summary>
        public MsgNode(BinaryReader bin)
        {
            msgID = bin.ReadUInt16();
            width = bin.ReadUInt16();
            offset = bin.ReadUInt32();
        }
    }
    #endregion

    /// <summary>
    /// Parsed form of one archive: it keeps the raw bytes for later text reads and maps each
    /// message ID to its index entry.
    /// </summary>
    public class MessageGroup
    {
        Info _msgDataInfo;

        /// <summary>
        /// Keyed by msgID widened to int.
        /// </summary>
        Dictionary<int, MsgNode> _msgNode;

        /// <summary>
        /// Starts at 0 on the first load; the group is unloaded only once RemoveReference drives it
        /// below 0.
        /// </summary>
        int _reference;

        /// <summary>
        /// Kept whole because every message offset points into this array.
        /// </summary>
        byte[] _data;

        /// <summary>
        /// Parses the header, the info block and exactly messagesize index entries, in that order;
        /// no message text is decoded here. Dictionary.Add throws ArgumentException if two entries
        /// share a msgID, so such an archive fails construction.
        /// </summary>
        public MessageGroup(byte[] readdata)
        {
            _data = readdata;

            MemoryStream stream = new MemoryStream(_data);
            using (var bin = new BinaryReader(stream))
            {
                Header header = new Header();
                header.Attacth(bin);

                _msgDataInfo.Attacth(bin);

                _msgNode = new Dictionary<int, MsgNode>();
                for (int j = 0; j < _msgDataInfo.messagesize; j++)
                {
                    MsgNode mNode = new MsgNode(bin);
                    _msgNode.Add(mNode.msgID, mNode);
                }

                _reference = 0;
            }
        }

        /// <summary>
        /// Returns 0 for an unknown ID; ReadBuffer calls it only after CheckMsgId has found the ID.
        /// </summary>
        public uint GetMessageOffset(ushort msgId)
        {
            MsgNode msgNode;
            if (_msgNode.TryGetValue(msgId, out msgNode))
            {
                return msgNode.offset;
            }

            return 0;
        }

        /// <summary>
        /// このグループ内に、このidが含まれているかどうかチェックする
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public bool CheckMsgId(ushort msgId)
        {
            if (_msgNode == null)
            {
                return false;
            }

            MsgNode msgNode;
            if (_msgNode.TryGetValue(msgId, out msgNode))
            {
                return true;
            }

            return false;
        }

        public Info GetInfo()
        {
            return _msgDataInfo;
        }

        public ushort GetGroupId()
        {
            return _msgDataInfo.grouoID;
        }

        public void AddReference()
        {
            _reference++;
        }

        /// <summary>
        /// Example: the first load leaves 0 and a second LoadGroup raises it to 1; the first
        /// UnloadGroup takes it to 0 and returns false, the second takes it to -1 and returns true,
        /// so the caller removes the group.
        /// </summary>
        public bool RemoveReference()
        {
            return (--_reference < 0);
        }

        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public byte[] GetData()
        {
            return _data;
        }
    }
}

/// <summary>
/// Singleton holding the loaded groups, four reusable 512-byte text buffers and ten ruby slots;
/// every access to _group in this class happens under lock(_group).
/// </summary>
public class MessageManager : brivovio.TBsingleton<MessageManager>
{
    /// <summary>
    /// ControlCode marks the start of an escape sequence in message bytes; GetNextCode compares
    /// against byte casts of these chars, so only their low 8 bits matter.
    /// </summary>
    private struct MsgCode
    {
        public const char ControlCode = 'ÿ';		/* コントロールコード */
        public const char NewLineCode = '\r';		/* 改行（''だとChar扱いになってしまう） */
    };

    /// <summary>
    /// Tag written for control code 0x91; it is read each time that code is expanded, so changing
    /// this public static field changes later output.
    /// </summary>
    public static string blackCode = "[342c2c]";
    Dictionary<int, MessageGroup> _group = new Dictionary<int, MessageGroup>();

    /// <summary>
    /// Number of message buffers; ReadBuffer refuses to run once _depth reaches it.
    /// </summary>
    const int BufferDepth = 4;
    /// <summary>
    /// Bytes per buffer, including the terminating 0 that ReadBuffer forces into the last position.
    /// </summary>
    const int BufferLength = 512;

    /// <summary>
    /// Ruby slots per message; GetNextCode also uses this value, 10, as the byte that replaces a
    /// CR.
    /// </summary>
    const int RubyNum = 10;

    private byte[][] _messageBuffer;
    private Ruby[] _ruby;
    private int _language = 0;

    /// <summary>
    /// Index of the next free buffer. ReadBuffer raises it while it reads, so ControlCode writes to
    /// _depth - 1, the buffer currently being filled.
    /// </summary>
    int _depth;
    /// <summary>
    /// Next free ruby slot, reset to 0 by every GetMessage call.
    /// </summary>
    int _rubyIndex;

    bool _initialized;
    public bool initialized { get { return _initialized; } }

    public MessageManager()
    {

    }

    /// <summary>
    /// Must be called before GetMessage, because Initialize allocates the buffers and ruby slots;
    /// calling it again reallocates them.
    /// </summary>
    public static MessageManager CreateInstance()
    {
        var instance = brivovio.TBsingleton<MessageManager>.Instance;
        instance.Initialize();
        return instance;
    }

    private void Initialize()
    {
        _messageBuffer = new byte[BufferDepth][];
        for (int i = 0; i < BufferDepth; i++)
        {
            _messageBuffer[i] = new byte[BufferLength];
        }

        _ruby = new Ruby[RubyNum];
        for (int i = 0; i < RubyNum; i++)
        {
            _ruby[i] = new Ruby();
        }

        _initialized = true;
    }

    /// <summary>
    /// Coroutine run by TaskWorker: it polls the bundle handle once per frame, then yields
    /// sky.TaskObject.JumpToBackGround before decrypting and parsing.
    /// </summary>
    IEnumerator Load(int group_id)
    {
        // The label is looked up in the database from both the group id and the current _language.
        int assetBandleLabel = TBDBManager.Instance._messageGroupAccessor.get_assetBundleFileLable(group_id, _language);
        var abfHandle = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load(assetBandleLabel);

        while (!abfHandle.isLoaded())
        {
            yield return TBUnityUtility.WaitForEndOfFrame;
        }

        yield return sky.TaskObject.JumpToBackGround;

        byte[] data = abfHandle.binary;
        // Data is decrypted only when TBcrypto recognizes it as encrypted; otherwise the archive
        // is parsed as it is.
        if (TBcrypto.IsEncryptedBytes(data))
        {
            data = TBcrypto.DecryptBytes(data);
        }

        // Parsed outside the lock, so _group is held only for the lookup and insert.
        MessageGroup msgGroup = new MessageGroup(data);
        // A group id that finished loading twice only gains a reference.
        lock (_group)
        {
            MessageGroup loaded;
            if (_group.TryGetValue(group_id, out loaded))
            {
                loaded.AddReference();
            }
            else
            {
                _group.Add(group_id, msgGroup);
            }
        }
    }

    /// <summary>
    /// Variant used for the built-in group: it loads by file path instead of a database label and
    /// registers under the given id.
    /// </summary>
    IEnumerator Load(int group_id, string filePath)
    {
        var abfHandle = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load(filePath, true);

        while (!abfHandle.isLoaded())
        {
            yield return TBUnityUtility.WaitForEndOfFrame;
        }

        yield return sky.TaskObject.JumpToBackGround;

        byte[] data = abfHandle.binary;
        if (TBcrypto.IsEncryptedBytes(data))
        {
            data = TBcrypto.DecryptBytes(data);
        }

        MessageGroup msgGroup = new MessageGroup(data);
        lock (_group)
        {
            _group.Add(group_id, msgGroup);
        }
    }

    /// <summary>
    /// Returns 0 after adding a reference when the group is already registered; otherwise returns
    /// the key of a new load task. TaskWorker never issues key 0, so 0 means no task was started.
    /// Until that task finishes, IsReadyGroup stays false.
    /// </summary>
    public uint LoadGroup(int group_id)
    {
        MessageGroup msgGroup;
        lock (_group)
        {
            if (_group.TryGetValue(group_id, out msgGroup))
            {
                msgGroup.AddReference();
                return 0;
            }
        }

        return TaskWorker.Instance.AddTask(Load(group_id), false);
    }

    /// <summary>
    /// ビルトイングループをロードする
    /// </summary>
    public uint LoadBuildInGroup()
    {
        // Group id 0 holds the built-in archive; the reference and return rules are the same as in
        // LoadGroup.
        MessageGroup msgGroup;
        lock (_group)
        {
            if (_group.TryGetValue(0, out msgGroup))
            {
                msgGroup.AddReference();
                return 0;
            }
        }

        return TaskWorker.Instance.AddTask(Load(0, AssetBundleFileConfig._msgGroupBuildIn), false);

    }

    /// <summary>
    /// Drops one reference. Only when the count goes below 0 is the group removed and its asset
    /// bundle unloaded, with the label looked up from the group id and the current language.
    /// </summary>
    public void UnloadGroup(int group_id)
    {
        MessageGroup msgGroup;
        lock (_group)
        {
            if (_group.TryGetValue(group_id, out msgGroup))
            {
                if (msgGroup.RemoveReference())
                {
                    _group.Remove(group_id);
                    int assetBandleLabel =TBDBManager.Instance._messageGroupAccessor.get_assetBundleFileLable(group_id, _language);
                    AssetBundleFileManager.Instance.Unload(assetBandleLabel);
                }
            }
        }
    }

    /// <summary>
    /// Becomes true once a load task has registered the group; callers can poll it after LoadGroup.
    /// </summary>
    public bool IsReadyGroup(int group_id)
    {
        MessageGroup msgGroup;
        lock (_group)
        {
            if (_group.TryGetValue(group_id, out msgGroup))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ID 0 always yields an empty string, as does an ID that no loaded group contains. Resetting
    /// _depth and _rubyIndex makes each call start in buffer 0 with empty ruby slots; ReadBuffer
    /// returns with _depth back at 0, so buffer 0 holds the text read here.
    /// </summary>
    public string GetMessage(ushort messageId)
    {
        _depth = 0;
        _rubyIndex = 0;

        if (messageId == 0)
        {
            return string.Empty;
        }

        string getstr = string.Empty;
        if (ReadBuffer(messageId))
        {
            // 文字列終端に刺さるゴミをカットして渡す
            getstr = Encoding.UTF8.GetString(_messageBuffer[_depth]).TrimEnd('\0');
        }

        return getstr;
    }

    /// <summary>
    /// Fills the buffer at the current depth with one message after control-code expansion; returns
    /// false when every buffer is in use or no group holds the ID.
    /// </summary>
    bool ReadBuffer(ushort messageId)
    {
        if (_depth >= BufferDepth)
        {
            return false;
        }

        int bufferId = _depth;
        _depth++;
        MessageGroup group = null;
        lock (_group)
        {
            // Takes the first group, in dictionary enumeration order, that contains the ID, so an
            // ID present in two groups resolves to whichever one comes first.
            foreach (var group1 in _group.Values)
            {
                if (group1.CheckMsgId(messageId))
                {
                    group = group1;
                    break;
                }
            }
        }

        if (group == null)
        {
            // Releases the claimed buffer, so a failed lookup leaves _depth as it found it.
            _depth--;
            return false;
        }

        // Zeroing is needed because GetMessage trims trailing zeros and the ruby code counts
        // characters up to the first 0.
        for (int i = 0; i < BufferLength; i++)
        {
            _messageBuffer[bufferId][i] = 0;
        }

        uint offsetAdress = group.GetMessageOffset(messageId);

        MemoryStream stream = new MemoryStream(group.GetData());
        using (var bin = new BinaryReader(stream))
        {
            //開始位置をセット
            bin.BaseStream.Seek(offsetAdress, SeekOrigin.Begin);

            // i is passed by reference so that control codes which insert text can advance it; the
            // returned code is then stored at the new position. Example: at i = 5, code 0x83
            // writes three bytes at 5 to 7, i becomes 8, and the next character lands at 8.
            for (int i = 0; i < BufferLength; i++)
            {
                byte code = GetNextCode(ref i, bin);
                // Insertions can push i to 512, a position that must not be written.
                if (i >= BufferLength)
                {
                    break;
                }
                _messageBuffer[bufferId][i] = code;

                // A 0 byte, including the 0 returned at end of stream, ends the message.
                if (_messageBuffer[bufferId][i] == 0)
                {
                    break;
                }
            }
            // Guarantees a terminator even when the text fills all 512 bytes.
            _messageBuffer[bufferId][BufferLength - 1] = 0;
        }

        _depth--;
        return true;
    }

    // 次の文字コードをGetする
    // 制御コードの場合は処理も行う
    byte GetNextCode(ref int buffer_index, BinaryReader bin)
    {
        // Loops so that any number of consecutive control sequences are consumed before a plain
        // byte is returned.
        while (true)
        {
            // メッセージから１バイト取得
            byte code = 0;
            // Past the end of the data the code stays 0, which ReadBuffer treats as the end of the
            // message.
            if (bin.BaseStream.Position < bin.BaseStream.Length)
            {
                code = bin.ReadByte();
            }

            if (code == (byte)MsgCode.ControlCode)
            {
                ControlCode(ref buffer_index, bin);
                continue;
            }
            return code != (byte)MsgCode.NewLineCode ? code : (byte)RubyNum; // CR => LF
        }
    }

    // 制御コードを処理し、Bufferを書き換える
    void ControlCode(ref int buffer_index, BinaryReader bin)
    {
        // 制御コードの取得
        ushort code = bin.ReadByte();

        // The byte after the control marker selects the action. Unlisted codes and the stacked
        // layout codes skip a two-byte parameter. Text codes copy bytes into the current buffer at
        // buffer_index, stop at position 512, and advance buffer_index by the number of bytes
        // written.
        switch (code)
        {
            // サイズ設定変更に関して　横幅参照の箇所が定まるまで保留
            case 0x04: //サイズ設定変更開始
            case 0x06: //サイズ設定変更終了
            case 0x0D: //自動改行挿入
            case 0x0F: //自動改行挿入解除
                       // 未実装のため、飛ばす
            case 0x09:
            default:
                // Discards the two-byte parameter so reading resumes at the next message byte.
                bin.ReadUInt16();
                break;

            // ルビモードの変更
            case 0x01:
                {
                    //サイズを読み取る
                    bin.ReadByte();

                    //サイズ分のデータをルビーに入れていく
                    if (_rubyIndex >= RubyNum)
                    {
                        // Returns once all RubyNum slots have been filled for this message.
                        return;
                    }

                    //サイズ数を読み取る
                    byte size = bin.ReadByte();
                    // The size byte packs two counts: the low nibble is the number of ruby
                    // characters, the high nibble the number of base characters they annotate.
                    // Example: 0x23 gives 3 ruby characters over 2 base characters.
                    int rubyStrSize = size & 0x0F;
                    if (rubyStrSize >= Ruby.Length)
                    {
                        return;
                    }

                    //ルビーの文字数を記録
                    int rubySrcCharaCount = 0;

                    //ふりがな処理をリセット
                    _ruby[_rubyIndex].Clear();
                    //ルビー対象文字数
                    int rubyBaseStrSize = size >> 4;
                    //総文字数をカウント
                    int charaCount = 0;
                    // Counts UTF-8 characters already written to the current buffer: bytes of the
                    // form 10xxxxxx are continuation bytes and are skipped, so each character is
                    // counted once. Example: 'A' followed by a three-byte character gives 2.
                    for (int buffT = 0; buffT < BufferLength; ++buffT)
                    {
                        //文字列終端に達したら終了。
                        byte code10 = _messageBuffer[_depth - 1][buffT];
                        if (code10 == 0)
                        {
                            break;
                        }

                        //先頭バイトではないか？
                        if ((code10 >> 6) != 2)
                        {
                            charaCount++;
                        }
                    }

                    //ルビー開始位置は？
                    _ruby[_rubyIndex].Start = charaCount;
                    // Start and End are character positions in the message text. Example: 4
                    // characters already written with a base count of 2 give Start 4 and End 6.
                    _ruby[_rubyIndex].End = charaCount + rubyBaseStrSize;

                    //ルビー文字列を読み取る
                    for (; rubySrcCharaCount < Ruby.Length; ++rubySrcCharaCount)
                    {
                        //ストリーム終端？
                        if (bin.BaseStream.Position >= bin.BaseStream.Length)
                        {
                            break;
                        }

                        //読み取り前の位置を記録しておく
                        long streamPos = bin.BaseStream.Position;
                        byte code11 = bin.ReadByte();
                        // Each lead byte uses up one ruby character. Example: with a count of 3,
                        // the fourth lead byte takes the count to -1, and the stream is moved back
                        // so that this byte is read next as message text. At most Ruby.Length
                        // bytes are stored.
                        if ((code11 >> 6) != 2)
                        {
                            rubyStrSize--;
                            if (rubyStrSize < 0)
                            {
                                //シーク位置を戻して、ルビー処理を終了

                                bin.BaseStream.Seek(streamPos, SeekOrigin.Begin);

                                //終端文字を入れる
                                _ruby[_rubyIndex].Buffer[rubySrcCharaCount] = 0;
                                break;
                            }
                        }

                        //ルビー文字格納
                        _ruby[_rubyIndex].Buffer[rubySrcCharaCount] = code11;
                    }

                    // Decoded after the loop, with the trailing zeros left by Clear trimmed off.
                    _ruby[_rubyIndex].RubyString = Encoding.UTF8.GetString(_ruby[_rubyIndex].Buffer).TrimEnd('\0');

                    _rubyIndex++;
                }
                break;

            // 以下の既定コードは、タグに置き換える
            // 外字/特殊文字は必要に応じて変更
            // 改行とルビは、code0x0Dとcode0x01で個別処理

            // 以下の既定コードは削除する
            case 0x80: //リバース標準
                // Consumes only the code byte and writes nothing.
                break;

            // 以下の既定コードは、文字列に変更される

            // 価格指定
            case 0x81: //G_PRICE
                {
                    //書き込む
                    byte[] str = Encoding.UTF8.GetBytes("100");
                    int i = 0;
                    // Unlike the default branch, these text codes read no parameter bytes; only
                    // the code byte is consumed.
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;

            // 英数字姓１
            case 0x83: //G_MALE_NAME1
                {
                    //{0}
                    byte[] str = Encoding.UTF8.GetBytes("{0}");
                    // Tokens {0} to {4} stay in the returned text; they use string.Format index
                    // syntax, so a caller can substitute values into them.
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            // 英数字姓２
            case 0x84: //G_MALE_NAME2
                {
                    //{1}
                    byte[] str = Encoding.UTF8.GetBytes("{1}");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            // 英数字名１
            case 0x8C: //G_FEMALE_NAME1
                {
                    //{2}
                    byte[] str = Encoding.UTF8.GetBytes("{2}");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            // 英数字名２
            case 0x8D: //G_FEMALE_NAME2
                {
                    //{3}
                    byte[] str = Encoding.UTF8.GetBytes("{3}");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            // 姓
            case 0x8E: //G_LAST_NAME
                {
                    //{4}
                    byte[] str = Encoding.UTF8.GetBytes("{4}");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;

            case 0x85: //USER_ON
                {
                    //[b]
                    byte[] str = Encoding.UTF8.GetBytes("[b]");
                    // Bracketed tags such as this one are copied into the buffer as plain text, to
                    // be read by whatever renders the string.
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            case 0x86: //USER_OFF
                {
                    //[/b]
                    byte[] str = Encoding.UTF8.GetBytes("[/b]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            case 0x87: //USER_ON
                {
                    //[i]
                    byte[] str = Encoding.UTF8.GetBytes("[i]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            case 0x88: //USER_OFF
                {
                    //[/i]
                    byte[] str = Encoding.UTF8.GetBytes("[/i]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            case 0x89: //USER_INIT
                {
                    //[u]
                    byte[] str = Encoding.UTF8.GetBytes("[u]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            case 0x90: //USER_END下線終了制御コード(0x90)
                {
                    //[/u]
                    byte[] str = Encoding.UTF8.GetBytes("[/u]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            case 0x91: //USER_C0
                {
                    // Uses whatever value blackCode holds at the moment the code is expanded.
                    byte[] str = Encoding.UTF8.GetBytes(blackCode);
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            case 0x92: //USER_C1
                {
                    byte[] str = Encoding.UTF8.GetBytes("[ff0f00]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            case 0x93: //USER_C2
                {
                    byte[] str = Encoding.UTF8.GetBytes("[009944]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            // 白色文字開始制御コード(0x94)
            case 0x94: //USER_C3
                {
                    byte[] str = Encoding.UTF8.GetBytes("[ffffff]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            // 灰色文字開始制御コード(0x95)
            case 0x95: //USER_C4
                {
                    byte[] str = Encoding.UTF8.GetBytes("[7f7f75]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
            // 文字色指定終了・リセット制御コード(0x96)
            case 0x96: //USER_COFF
                {
                    byte[] str = Encoding.UTF8.GetBytes("[-]");
                    int i = 0;
                    for (i = 0; ((i < str.Length) && ((buffer_index + i) < 512)); i++)
                    {
                        _messageBuffer[_depth - 1][buffer_index + i] = str[i];
                    }
                    buffer_index = buffer_index + i;
                }
                break;
        }
    }

    public void SetLanguage(int language_id)
    {
        // Only 0 passes this range check; any other value leaves the language unchanged.
        if (language_id < 0 || language_id >= 1)
        {
            return;
        }
        _language = language_id;
    }

    public int GetLanguage()
    {
        return _language;
    }
}

namespace Message
{
    /// <summary>
    /// One ruby annotation: raw UTF-8 bytes, the character range of the base text, and the decoded
    /// string. Buffer is allocated once and reused through Clear.
    /// </summary>
    public class Ruby
    {
        public const int Length = 32;
        public byte[] Buffer;
        public int Start;
        public int End;
        public string RubyString;

        public Ruby()
        {
            Buffer = new byte[Length];
            Start = 0;
            End = 0;
        }

        /// <summary>
        /// Zeros Buffer so the next decode trims cleanly; RubyString is left as it is and gets
        /// overwritten when the slot is filled again.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < Length; ++i)
            {
                Buffer[i] = 0;
            }
            Start = 0;
            End = 0;
        }
    }
}
