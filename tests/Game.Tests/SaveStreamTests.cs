using System.IO;
using System.Text;
using Xunit;

public class SaveStreamTests
{
	[Fact]
	public void EncryptedBytesReadBackWithTheSameCrc()
	{
		byte[] key = Encoding.ASCII.GetBytes("arena-key");
		byte[] plain = Encoding.ASCII.GetBytes("gladiator save data");
		MemoryStream file = new MemoryStream();
		SaveStream writer = new SaveStream(file, key);
		writer.Write((byte[])plain.Clone(), 0, plain.Length);
		Assert.NotEqual(plain, file.ToArray());

		file.Position = 0;
		SaveStream reader = new SaveStream(file, key);
		byte[] back = new byte[plain.Length];
		reader.Read(back, 0, back.Length);
		Assert.Equal(plain, back);
		Assert.Equal(writer.Crc, reader.Crc);
	}
}
