using System;
using System.Collections.Generic;
using System.Text;

using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Images, sprite tables and sounds of one resource record. A record is UTF-8 text, one item a
	/// line ('#' starts a comment):
	///   i W H [N]           N blank images (default 1) of W x H pixels
	///   s [N]               a sprite table; with N, N tables with the frames that follow
	///   f N ROW; ROW; ...   N equal frames of the current table; ROW = values [1]..[11] of a sprite
	///                       row (image sx sy w h dx dy ...), [0] is the row's layer
	///   n NAME [1]          a sound, the clip NAME (1 = looping)
	///   [ENTRY]             the lines below belong to the named entry (an archive of several sets)
	/// Each kind is read from the entry named in the constructor; null = the unnamed part.
	/// </summary>
	public class ResourceManager
	{
		public const int LOAD_IMAGE = 1, LOAD_SEB = 2, LOAD_SOUND = 4;

		public Image[] img = new Image[0];
		public Seb[] seb = new Seb[0];
		public SoundPlayer[] sound = new SoundPlayer[0];

		private string imgEntry_, sebEntry_, soundEntry_;

		public ResourceManager()
		{
		}

		// The last four name entry kinds that this game's records do not have.
		public ResourceManager(string imgEntry, string sebEntry, string soundEntry, string entry4, string entry5, string entry6, string entry7)
		{
			imgEntry_ = imgEntry;
			sebEntry_ = sebEntry;
			soundEntry_ = soundEntry;
		}

		/// <summary>Reads the kinds that mode selects (LOAD_IMAGE | LOAD_SEB | LOAD_SOUND).</summary>
		public void Load(byte[] record, int mode)
		{
			List<Image> imgs = new List<Image>();
			List<Seb> sebs = new List<Seb>();
			List<SoundPlayer> sounds = new List<SoundPlayer>();
			List<int[][]> frames = null;
			int copies = 0;
			string entry = null;
			foreach (string raw in Encoding.UTF8.GetString(record).Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				if (line[0] == '[')
				{
					AddTables(sebs, frames, copies);
					frames = null;
					entry = line.Substring(1, line.Length - 2);
					continue;
				}
				string[] cols = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				switch (cols[0])
				{
				case "i":
					if ((mode & LOAD_IMAGE) != 0 && entry == imgEntry_)
					{
						int n = cols.Length > 3 ? Int32.Parse(cols[3]) : 1;
						for (int i = 0; i < n; i++)
						{
							imgs.Add(Image.CreateImage(Int32.Parse(cols[1]), Int32.Parse(cols[2])));
						}
					}
					break;
				case "s":
					AddTables(sebs, frames, copies);
					frames = null;
					if ((mode & LOAD_SEB) != 0 && entry == sebEntry_)
					{
						frames = new List<int[][]>();
						copies = cols.Length > 1 ? Int32.Parse(cols[1]) : 1;
					}
					break;
				case "f":
					if (frames != null)
					{
						int[][] rows = ParseFrame(line);
						for (int i = Int32.Parse(cols[1]); i > 0; i--)
						{
							frames.Add(rows);
						}
					}
					break;
				case "n":
					if ((mode & LOAD_SOUND) != 0 && entry == soundEntry_)
					{
						sounds.Add(new SoundPlayer(cols[1], cols.Length > 2 && cols[2] == "1"));
					}
					break;
				}
			}
			AddTables(sebs, frames, copies);
			if ((mode & LOAD_IMAGE) != 0)
			{
				img = imgs.ToArray();
			}
			if ((mode & LOAD_SEB) != 0)
			{
				seb = sebs.ToArray();
			}
			if ((mode & LOAD_SOUND) != 0)
			{
				sound = sounds.ToArray();
			}
		}

		// "f N a b c; d e f" -> rows {0,a,b,c,...}, {1,d,e,f,...}
		private static int[][] ParseFrame(string line)
		{
			string rest = line.Substring(1).Trim();
			int sp = rest.IndexOf(' ');
			if (sp < 0)
			{
				return new int[0][];
			}
			string[] parts = rest.Substring(sp + 1).Split(';');
			int[][] rows = new int[parts.Length][];
			for (int i = 0; i < parts.Length; i++)
			{
				string[] v = parts[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
				rows[i] = new int[Seb.ROW_SIZE];
				rows[i][0] = i;
				for (int j = 0; j < v.Length; j++)
				{
					rows[i][j + 1] = Int32.Parse(v[j]);
				}
			}
			return rows;
		}

		private void AddTables(List<Seb> sebs, List<int[][]> frames, int copies)
		{
			if (frames == null)
			{
				return;
			}
			for (int c = 0; c < copies; c++)
			{
				int[][][] f = new int[frames.Count][][];
				for (int i = 0; i < f.Length; i++)
				{
					f[i] = new int[frames[i].Length][];
					for (int j = 0; j < f[i].Length; j++)
					{
						f[i][j] = (int[])frames[i][j].Clone();
					}
				}
				sebs.Add(new Seb(this, f));
			}
		}

		/// <summary>Draws the table's current animation frame.</summary>
		public void DrawSeb(Graphics g, float x, float y, int index)
		{
			seb[index].Draw(g, x, y, img, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame)
		{
			seb[index].DrawFrame(g, x, y, img, frame, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame, int layer)
		{
			seb[index].DrawFrame(g, x, y, img, frame, layer);
		}

		public void Dispose()
		{
			for (int i = 0; i < img.Length; i++)
			{
				img[i].Dispose();
			}
			for (int i = 0; i < sound.Length; i++)
			{
				sound[i].Stop();
			}
			img = new Image[0];
			seb = new Seb[0];
			sound = new SoundPlayer[0];
		}
	}
}
