/*
 * Display settings held in one static Instance, read from Settings.bin by binary deserialization
 * when the class is first used, or built with defaults if the file is missing. SaveToBinaryFile
 * writes Instance back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	// 表示設定：プログラムと同じフォルダの Settings.bin に保存し、起動時に読み込む
	[Serializable]
	public class Settings
	{
		public static string FileName = Path.Combine(Application.StartupPath, "Settings.bin");
		/// <summary>
		/// FileName is declared above Instance, and static initializers run in that order, so the
		/// path is set before loading.
		/// </summary>
		public static Settings Instance = LoadFromBinaryFile();

		public int ViewLapHeight = 150;
		public int LapColumnWidth = 60;
		public int RecordColumnWidth = 70;
		public Color RowsDefaultBackColor = Color.AliceBlue;

		private static Settings LoadFromBinaryFile()
		{
			if (!File.Exists(FileName)) {
				return new Settings();
			}
			using (FileStream fs = File.OpenRead(FileName)) {
				return (Settings)new BinaryFormatter().Deserialize(fs);
			}
		}

		public static void SaveToBinaryFile()
		{
			using (FileStream fs = File.Create(FileName)) {
				new BinaryFormatter().Serialize(fs, Instance);
			}
		}
	}
}
