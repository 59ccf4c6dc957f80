/*
 * Reads a binary sprite format. IsCompatible checks the leading signature bytes, and
 * GetSpriteResource parses the texture name and a length-prefixed list of frames into a
 * SpriteResource. Both read the signature themselves, so the stream must be at its start before
 * each call.
 */
using System.IO;
using System.Text;

namespace Pulse.Resource.Sprite
{
	/// <summary>
	/// Провайдер ресурсов для бинарных спрайтов.
	/// </summary>
	public static class SpriteBinaryProvider
	{
		/// <summary>
		/// Проверяет, является ли данный поток данных бинарным спрайтом.
		/// </summary>
		/// <param name="st">Поток данных.</param>
		public static bool IsCompatible(Stream st)
		{
			var data = new byte[] { 0x42, 0x49, 0x4E, 0x46, 0x53, 0x50, 0x52, 0x46 };
			var idBin = new byte[IdLength];
			// Reading advances the stream by IdLength bytes.
			st.Read(idBin,0,IdLength);

			for(var i = 0; i < IdLength; i++)
				if(idBin[i] != data[i])
					return false;

			return true;
		}

		/// <summary>
		/// Возвращает ресурс-спрайт из потока данных.
		/// </summary>
		/// <param name="st">Поток данных.</param>
		/// <returns>Ресурс-спрайт.</returns>
		public static SpriteResource GetSpriteResource(Stream st)
		{
			// Disposing the BinaryReader also closes the stream.
			using(var br = new BinaryReader(st))
			{
				br.ReadBytes(IdLength);
				var spriteSize = (int)st.Length;
				var curPos = IdLength;

				//Считываем имя текстуры
				var nameLength = br.ReadInt16();
				var nameData = new byte[nameLength];
				br.Read(nameData, 0, nameLength);
				var textureName = Encoding.UTF8.GetString(nameData, 0, nameData.Length);

				//Считаем количество фреймов
				var count = br.ReadInt16();
				var frames = new SpriteFrameResource[count];

				//Считываем фреймы
				curPos += nameLength + 4;

				// If the stream ends before the count is reached, the remaining frames stay null.
				for(var i = 0; i < count && curPos < spriteSize; i++)
				{
					var frameSize = br.ReadInt16();

					var sourceRect = new Rectangle(
						br.ReadInt32(),
						br.ReadInt32(),
						br.ReadInt32(),
						br.ReadInt32()
						);

					var offset = new Point(
						br.ReadInt32(),
						br.ReadInt32()
						);

					var dimension = new Size(
						br.ReadInt32(),
						br.ReadInt32()
						);

					br.ReadByte();//id-данные
					br.ReadByte();//id-данные

					// CommonPartSize 36 = rectangle 16 + offset 8 + size 8 + two id bytes + this
					// Int16.
					int userDataSize = br.ReadInt16();

					// Zero means the rest of the frame counts as user data; for example, frameSize
					// 40 skips 4 bytes, which leaves no nine-patch.
					if(0 == userDataSize)
						userDataSize = frameSize - CommonPartSize;

					if(userDataSize > 0)
						br.ReadBytes(userDataSize);

					Rectangle ninePatch = Rectangle.Empty;

					if(frameSize > userDataSize + CommonPartSize)
					{
						var hasNinePatch = br.ReadBoolean();

						if(hasNinePatch)
						{
							ninePatch = new Rectangle(
								br.ReadInt32(),
								br.ReadInt32(),
								br.ReadInt32(),
								br.ReadInt32()
								);
						}
					}

					frames[i] = new SpriteFrameResource
					{
						SourceRectangle = sourceRect,
						Offset = offset,
						Dimension = dimension,
						NinePatch = ninePatch
					};

					// The 2 bytes are the Int16 frameSize prefix, which frameSize does not
					// include.
					curPos += frameSize + 2;
				}

				return new SpriteResource(textureName, frames);
			}
		}

		private const int IdLength = 8;
		private const int CommonPartSize = 36;
	}
}
