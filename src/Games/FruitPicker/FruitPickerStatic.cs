namespace Games.FruitPicker
{
	/// <summary>
	/// Shared reference set in FruitPickerMain.Awake; null before that runs.
	/// </summary>
	public static class FruitPickerStatic
	{
		public static FruitPickerMain appleMain;
	}
}
