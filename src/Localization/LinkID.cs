// The message id table that StatusWindow uses.
namespace Localization
{
	public static class Message
	{
		/// <summary>
		/// Message ids of the status window; 0 where src does not tell the id.
		/// </summary>
		public static class LinkID
		{
			/// <summary>
			/// CLOSE is the only id here that is not 0. MainMenuFlow's MSG_CLOSE uses the same 87,
			/// and DownloadFlow passes 87 to GetMessage for its dialog button.
			/// </summary>
			public const ushort CLOSE = 87;
			/// <summary>
			/// Every id from here down shares the value 0, so the value cannot tell them apart. A
			/// switch over two of them will not compile, because the case labels would be
			/// duplicates. As these are const, callers compile the value in, so changing one means
			/// rebuilding those callers.
			/// </summary>
			public const ushort CHAROPEN_TXT = 0;
			public const ushort STATUS_BIRTHDAY_TEXT = 0;
			public const ushort STATUS_BIRTHDAY_TITLE = 0;
			public const ushort STATUS_DIRT_LEVEL = 0;
			public const ushort STATUS_ENTRY = 0;
			public const ushort STATUS_ENTRY_ON = 0;
			public const ushort STATUS_HEIGHT_TEXT = 0;
			public const ushort STATUS_HEIGHT_TITLE = 0;
			public const ushort STATUS_HOBBY_TITLE = 0;
			public const ushort STATUS_KANKEI_DESC = 0;
			public const ushort STATUS_KANKEI_NAME = 0;
			public const ushort STATUS_KANKEI_TITLE = 0;
			public const ushort STATUS_KIZUNA_NEXT = 0;
			public const ushort STATUS_LASTKIZUNA = 0;
			public const ushort STATUS_LIKE_TITLE = 0;
			public const ushort STATUS_NN_TITLE = 0;
			public const ushort STATUS_PROFILE_BTN = 0;
			public const ushort STATUS_SKILL_TITLE = 0;
			public const ushort STATUS_SKILL_TXT1 = 0;
			public const ushort STATUS_SKILL_TXT2 = 0;
			public const ushort STATUS_TREE_VIEW = 0;
			public const ushort STATUS_VOICE_BTN = 0;
			public const ushort STATUS_VOICE_DESC = 0;
			public const ushort STATUS_VOICE_LIST = 0;
			public const ushort STATUS_VOICE_TITLE = 0;
			public const ushort STATUS_VOICE_VIEW = 0;
		}
	}
}
