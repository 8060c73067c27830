namespace main {
	// Index constants of the save_ slots (Property ints/strs).
	public static class SaveData {
		public const int STATUS_YEAR = 0;
		public const int STATUS_MONTH = 1;
		public const int STATUS_GROUP = 6;
		public const int STATUS_COUNTRY = 79;
		// save_.strs: the characters' bodies, a comma list
		public const int PACKED_BODY = 2;
	}
}
