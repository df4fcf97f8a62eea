/*
 * xUnit tests that run CryptItComponent through encrypt-then-decrypt round trips for strings, byte
 * arrays, serializable objects, files and streams, and also cover its hex helpers, disposal and
 * argument checks. Each test builds its own component inside a using block. Tests that touch disk
 * write into a fresh temporary folder, which is created when the test class is constructed and
 * deleted recursively in Dispose.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class CryptItComponentTests : IDisposable
{
	/// <summary>
	/// 32 ASCII characters make a 32-byte key, and the 16 in FixedIV make a 16-byte IV; the tests
	/// depend on those lengths, not on the characters.
	/// </summary>
	static readonly byte[] FixedKey = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
	static readonly byte[] FixedIV = Encoding.ASCII.GetBytes("fedcba9876543210");
	/// <summary>
	/// xUnit constructs a new instance for each test, so every test gets its own random folder.
	/// </summary>
	readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

	/// <summary>
	/// The attribute lets Note go through the object round-trip test below.
	/// </summary>
	[Serializable]
	class Note
	{
		public string Text;
		public int Number;
	}

	public void Dispose()
	{ Directory.Delete(folder, true); }

	[Fact]
	public void DefaultAlgorithmRoundTripsStrings()
	{
		const string text = "Grüße, 世界";
		using (var crypt = new CryptItComponent())
		{
			byte[] encrypted = crypt.EncryptString(text);
			Assert.NotEqual(Encoding.UTF8.GetBytes(text), encrypted);
			// The decrypted bytes equal the UTF-8 bytes of the text, which shows that
			// EncryptString's default encoding produces UTF-8 bytes.
			Assert.Equal(Encoding.UTF8.GetBytes(text), crypt.DecryptByteArray(encrypted));
			Assert.Equal(text, crypt.DecryptString(encrypted));
			Assert.Equal(text, crypt.DecryptString(crypt.EncryptString(text, Encoding.Unicode), Encoding.Unicode));
		}
	}

	[Fact]
	public void NamedAlgorithmIsTheOneAskedFor()
	{
		using (var crypt = new CryptItComponent("TripleDES"))
		{
			// Both sizes are in bits: TripleDES uses a 192-bit key and 64-bit blocks.
			Assert.Equal(192, crypt.KeySize);
			Assert.Equal(64, crypt.BlockSize);
			Assert.Equal("named", crypt.DecryptString(crypt.EncryptString("named")));
		}
	}

	[Fact]
	public void SharedSettingsDecryptUntilNewKeyAndIV()
	{
		// To decrypt, second must match all four settings of first: key, IV, mode and padding.
		using (var first = new CryptItComponent { Key = FixedKey, IV = FixedIV, Mode = CipherMode.CFB, Padding = PaddingMode.ISO10126 })
		using (var second = new CryptItComponent { Key = first.Key, IV = first.IV, Mode = first.Mode, Padding = first.Padding })
		{
			byte[] encrypted = first.EncryptString("shared");
			Assert.Equal("shared", second.DecryptString(encrypted));
			second.GenerateKey();
			second.GenerateIV();
			Assert.NotEqual(FixedKey, second.Key);
			Assert.NotEqual(FixedIV, second.IV);
			string decrypted = null;
			// With a fresh key and IV, decryption either fails its padding check and throws, or
			// returns other text; the test accepts either outcome.
			try { decrypted = second.DecryptString(encrypted); }
			catch (CryptographicException) { }
			Assert.NotEqual("shared", decrypted);
		}
	}

	[Fact]
	public void ByteArraysRoundTrip()
	{
		var data = new byte[] { 0, 1, 127, 128, 255 };
		using (var crypt = new CryptItComponent())
			Assert.Equal(data, crypt.DecryptByteArray(crypt.EncryptByteArray(data)));
	}

	[Fact]
	public void SerializableObjectsRoundTripInBytesAndFiles()
	{
		var note = new Note { Text = "remember", Number = 42 };
		string path = Path.Combine(folder, "note.bin");
		using (var crypt = new CryptItComponent())
		{
			var fromBytes = (Note)crypt.DecryptObject(crypt.EncryptObject(note));
			crypt.EncryptObjectToFile(path, note);
			var fromFile = (Note)crypt.DecryptObjectFromFile(path);
			// Note does not override Equals, so the tests compare its fields through tuples.
			Assert.Equal(Tuple.Create("remember", 42), Tuple.Create(fromBytes.Text, fromBytes.Number));
			Assert.Equal(Tuple.Create("remember", 42), Tuple.Create(fromFile.Text, fromFile.Number));
		}
	}

	[Fact]
	public void FilesLargerThanTheBufferRoundTrip()
	{
		var data = new byte[10000];
		// The values repeat every 251 bytes (byte 251 is 0 again), so a chunk that is dropped or
		// misplaced changes the output.
		for (int i = 0; i < data.Length; i++) data[i] = (byte)(i % 251);
		string source = Path.Combine(folder, "source"), encrypted = Path.Combine(folder, "encrypted"), decrypted = Path.Combine(folder, "decrypted");
		File.WriteAllBytes(source, data);
		using (var crypt = new CryptItComponent())
		{
			crypt.EncryptFile(source, encrypted);
			crypt.DecryptFile(encrypted, decrypted);
		}
		Assert.NotEqual(data, File.ReadAllBytes(encrypted));
		Assert.Equal(data, File.ReadAllBytes(decrypted));
	}

	[Fact]
	public void StreamsRoundTrip()
	{
		byte[] data = Encoding.UTF8.GetBytes("stream contents");
		var encrypted = new MemoryStream();
		var decrypted = new MemoryStream();
		using (var crypt = new CryptItComponent())
		{
			crypt.EnryptStream(new MemoryStream(data), encrypted);
			// ToArray copies everything written, so the decrypt source starts reading at position
			// 0.
			crypt.DecryptStream(new MemoryStream(encrypted.ToArray()), decrypted);
		}
		Assert.Equal(data, decrypted.ToArray());
	}

	[Fact]
	public void HexHelpersConvertBothWays()
	{
		var bytes = new byte[] { 0, 10, 171, 255 };
		// The default separator is a dash, and hex digits come out in upper case.
		Assert.Equal("00-0A-AB-FF", CryptItComponent.ByteArrayToHexString(bytes));
		Assert.Equal("00, 0A, AB, FF", CryptItComponent.ByteArrayToHexString(bytes, ", "));
		Assert.Equal(bytes, CryptItComponent.HexStringToByteArray("000AABFF"));
		Assert.Equal(bytes, CryptItComponent.HexStringToByteArray("00 0A AB FF"));
		Assert.Equal(bytes, CryptItComponent.HexStringToByteArray("00-0a-ab-ff"));
		Assert.Equal(bytes, CryptItComponent.HexStringToByteArray("00:0A:AB:FF"));
		// Repeated and mixed separators are accepted, as are lower-case digits.
		Assert.Equal(bytes, CryptItComponent.HexStringToByteArray("00 0A--AB:FF"));
		Assert.Equal(bytes, CryptItComponent.HexStringToByteArray("00|0A|AB;FF", "|", ";"));
	}

	[Fact]
	public void DisposeReleasesTheKey()
	{
		var crypt = new CryptItComponent { Key = FixedKey };
		crypt.Dispose();
		Assert.NotEqual(FixedKey, crypt.Key);
	}

	[Fact]
	public void NullArgumentsAndWrongKeyThrow()
	{
		using (var crypt = new CryptItComponent { Key = FixedKey, IV = FixedIV })
		{
			Assert.Throws<ArgumentNullException>("text", () => crypt.EncryptString(null));
			Assert.Throws<ArgumentNullException>("encoding", () => crypt.EncryptString("text", null));
			Assert.Throws<ArgumentNullException>("data", () => crypt.EncryptByteArray(null));
			Assert.Throws<ArgumentNullException>("obj", () => crypt.EncryptObject(null));
			Assert.Throws<ArgumentNullException>("encryptedString", () => crypt.DecryptString(null));
			// The 16-byte array is not null, so only the null encoding can raise the exception.
			Assert.Throws<ArgumentNullException>("encoding", () => crypt.DecryptString(new byte[16], null));
			Assert.Throws<ArgumentNullException>("encryptedObj", () => crypt.DecryptObject(null));
			byte[] encrypted = crypt.EncryptString("secret");
			// This key has the same 32-byte length, so the exception comes from the wrong key
			// content rather than a size check.
			crypt.Key = Encoding.ASCII.GetBytes("another key of thirty-two bytes!");
			Assert.Throws<CryptographicException>(() => crypt.DecryptString(encrypted));
		}
	}
}
