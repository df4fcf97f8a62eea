using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.IO;

/// <summary>
/// Easy to use Crytography Wrapper
/// </summary>
public class CryptItComponent : IDisposable
{
	/// <summary>
	/// Every encrypt and decrypt call builds a new transform from this instance's current Key, IV,
	/// Mode and Padding. Data can only be decrypted with the same values it was encrypted with. The
	/// IV is not stored in the output, so the caller must keep it. SymmetricAlgorithm.Create
	/// returns null for an unknown name, so a bad name fails only on first use.
	/// </summary>
	SymmetricAlgorithm alg;

	#region Constructors
	/// <summary>
	/// Initializes a new instance of the <see cref="CryptItComponent"/> class with default algorithm
	/// </summary>
	public CryptItComponent()
	{ alg = SymmetricAlgorithm.Create(); }
	/// <summary>
	/// Initializes a new instance of the <see cref="CryptItComponent"/> class with specified algorithm
	/// </summary>
	/// <param name="algName">The name of crytography algorithm to use</param>
	public CryptItComponent(string algName)
	{ alg = SymmetricAlgorithm.Create(algName); }
	#endregion
	#region Properties
	/// <summary>
	/// Gets or sets the block size.
	/// </summary>
	/// <value>The size of the block.</value>
	public int BlockSize { get { return alg.BlockSize; } set { alg.BlockSize = value; } }
	/// <summary>
	/// Gets or sets the size of the feedback.
	/// </summary>
	/// <value>The size of the feedback.</value>
	public int FeedbackSize { get { return alg.FeedbackSize; } set { alg.FeedbackSize = value; } }
	/// <summary>
	/// Gets or sets the IV.
	/// </summary>
	/// <value>The IV.</value>
	public byte[] IV { get { return alg.IV; } set { alg.IV = value; } }
	/// <summary>
	/// Gets or sets the key.
	/// </summary>
	/// <value>The key.</value>
	public byte[] Key { get { return alg.Key; } set { alg.Key = value; } }
	/// <summary>
	/// Gets or sets the size of the key.
	/// </summary>
	/// <value>The size of the key.</value>
	public int KeySize { get { return alg.KeySize; } set { alg.KeySize = value; } }
	/// <summary>
	/// Gets the legal size of the block.
	/// </summary>
	/// <value>The size of the legal block.</value>
	public KeySizes[] LegalBlockSizes { get { return alg.LegalBlockSizes; } }
	/// <summary>
	/// Gets the size of the legal key.
	/// </summary>
	/// <value>The size of the legal key.</value>
	public KeySizes[] LegalKeySizes { get { return alg.LegalKeySizes; } }
	/// <summary>
	/// Gets or sets the mode.
	/// </summary>
	/// <value>The mode.</value>
	public CipherMode Mode { get { return alg.Mode; } set { alg.Mode = value; } }
	/// <summary>
	/// Gets or sets the padding.
	/// </summary>
	/// <value>The padding.</value>
	public PaddingMode Padding { get { return alg.Padding; } set { alg.Padding = value; } }
	#endregion
	#region Key & IVActions
	/// <summary>
	/// Invokes GenerateIV method of the instance of crytography algorithm.
	/// </summary>
	public void GenerateIV()
	{ alg.GenerateIV(); }
	/// <summary>
	/// Invokes GenerateKey method of the instance of crytography algorithm.
	/// </summary>
	public void GenerateKey()
	{ alg.GenerateKey(); }
	#endregion
	#region Disposing
	/// <summary>
	/// Releases key and IV from the memory
	/// </summary>
	public void Dispose()
	{
		// Clears the key and IV held by the algorithm. This instance should not be used for
		// encryption afterwards.
		alg.Clear();
	}
	#endregion
	#region Encryption & Decryption
	#region String
	/// <summary>
	/// Encrypts the string. UTF8 encoding will be used to get underlying bytes 
	/// </summary>
	/// <param name="text">The string to encrypt.</param>
	/// <returns>byte[] of encrypted string bytes</returns>
	public byte[] EncryptString(string text)
	{ return EncryptString(text, Encoding.UTF8); }
	/// <summary>
	/// Decrypts the string. UTF8 encoding will be used.
	/// </summary>
	/// <param name="encryptedString">encrypted string bytes</param>
	/// <returns>decrypted string</returns>
	public string DecryptString(byte[] encryptedString)
	{ return DecryptString(encryptedString, Encoding.UTF8); }
	/// <summary>
	/// Encrypts the string.
	/// </summary>
	/// <param name="text">The text to encrypt.</param>
	/// <param name="encoding">The <see cref="System.Text.Encoding"/> to use.</param>
	/// <returns>a byte array where encrypted string bytes are stored</returns>
	public byte[] EncryptString(string text, Encoding encoding)
	{
		if (text == null) throw new ArgumentNullException("text");
		if (encoding == null) throw new ArgumentNullException("encoding");
		// The same encoding must be passed to DecryptString, or the decrypted bytes turn into
		// different text.
		return EncryptByteArray(encoding.GetBytes(text));
	}
	/// <summary>
	/// Decrypts the string.
	/// </summary>
	/// <param name="encryptedString">The byte array with encrypted string bytes in it</param>
	/// <param name="encoding">The <see cref="System.Text.Encoding"/> to use.</param>
	/// <returns>decrypted string</returns>
	public string DecryptString(byte[] encryptedString, Encoding encoding)
	{
		if (encryptedString == null) throw new ArgumentNullException("encryptedString");
		if (encoding == null) throw new ArgumentNullException("encoding");
		return encoding.GetString(DecryptByteArray(encryptedString));
	}
	#endregion
	#region Byte[]
	/// <summary>
	/// Encrypts the byte array.
	/// </summary>
	/// <param name="data">The byte array to encrypt.</param>
	/// <returns>byte array with encryption data</returns>
	public byte[] EncryptByteArray(byte[] data)
	{
		if (data == null) throw new ArgumentNullException("data");
		var msEncrypt = new System.IO.MemoryStream();
		using (var csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, alg.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
		{
			csEncrypt.Write(data, 0, data.Length);
			// Writes the last block with padding. Without it, a trailing partial block never
			// reaches msEncrypt. For example, with 128-bit blocks and PKCS7 padding, 20 input
			// bytes give 32 output bytes, and 16 give 32.
			csEncrypt.FlushFinalBlock();
		}
		// Disposing the CryptoStream has already closed msEncrypt, but MemoryStream.ToArray still
		// returns its contents after closing.
		return msEncrypt.ToArray();
	}
	/// <summary>
	/// Decrypts the byte array.
	/// </summary>
	/// <param name="encryptedData">The encrypted byte array to decrypt.</param>
	/// <returns>decrypted byte array</returns>
	public byte[] DecryptByteArray(byte[] encryptedData)
	{
		System.IO.MemoryStream decryptedStream = new MemoryStream();
		// DecryptStream closes the wrapped source stream but leaves decryptedStream open. A wrong
		// key, IV or padding usually surfaces here as a CryptographicException when the final
		// block is read.
		DecryptStream(new System.IO.MemoryStream(encryptedData, false), decryptedStream);
		return decryptedStream.ToArray();
	}
	#endregion
	#region Object
	/// <summary>
	/// Encrypts the object and saves serialized form to the specified file.
	/// IMPORTANT: the object must be serializable (have a [Serializable] attribute)
	/// </summary>
	/// <param name="path">The file to save encrypted object.</param>
	/// <param name="obj">The object to encrypt.</param>
	public void EncryptObjectToFile(string path, Object obj)
	{
		// Overwrites an existing file at path.
		System.IO.File.WriteAllBytes(path, EncryptObject(obj));
	}
	/// <summary>
	/// Encrypts the object and returns a byte array with serialized representation
	/// IMPORTANT: the object must be serializable (have a [Serializable] attribute)
	/// </summary>
	/// <param name="obj">The object to encrypt.</param>
	/// <returns>byte array with encrypted data</returns>
	public byte[] EncryptObject(Object obj)
	{
		if (obj == null) throw new ArgumentNullException("obj");
		System.IO.MemoryStream ms = new System.IO.MemoryStream();
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new BinaryFormatter();
		using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write))
		{
			serializer.Serialize(cs, obj);
			// Serialization writes to the CryptoStream in pieces, so the final padded block is
			// flushed here before ms is read.
			cs.FlushFinalBlock();
		}
		return ms.ToArray();
	}
	/// <summary>
	/// Decrypts the serialized object from the specified file.
	/// </summary>
	/// <param name="path">The file to load serialized object from.</param>
	/// <returns>Deserialized object</returns>
	public Object DecryptObjectFromFile(string path)
	{
		return DecryptObject(System.IO.File.ReadAllBytes(path));
	}
	/// <summary>
	/// Decrypts the object from byte array.
	/// </summary>
	/// <param name="encryptedObj">A byte array with encrypted object</param>
	/// <returns>Deserialized object</returns>
	public Object DecryptObject(byte[] encryptedObj)
	{
		if (encryptedObj == null) throw new ArgumentNullException("encryptedObj");
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new BinaryFormatter();
		using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(new System.IO.MemoryStream(encryptedObj, false), alg.CreateDecryptor(), CryptoStreamMode.Read))
		{
			// The object is fully read before the using block closes the decrypting stream.
			return serializer.Deserialize(cs);
		}
	}
	#endregion
	#region File
	/// <summary>
	/// Encrypts the file bytes.
	/// </summary>
	/// <param name="source">The path of file to encrypt.</param>
	/// <param name="destination">The path of destination file to save encryption result.</param>
	public void EncryptFile(string source, string destination)
	{
		System.IO.Stream sourceStream = null;
		System.IO.Stream destinationStream = null;
		try
		{
			// The source is opened first, so a missing source file throws before the destination
			// is created or truncated.
			sourceStream = new System.IO.FileStream(source, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			// FileMode.Create truncates an existing destination file.
			destinationStream = new System.IO.FileStream(destination, FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
			EnryptStream(sourceStream, destinationStream);
		}
		finally
		{
			// Both streams are closed even if opening the destination or encrypting throws.
			// Closing the destination again after EnryptStream has closed it has no effect.
			if (sourceStream != null) sourceStream.Close();
			if (destinationStream != null) destinationStream.Close();
		}
	}
	/// <summary>
	/// Decrypts the file bytes.
	/// </summary>
	/// <param name="enryptedFile">The file to decrypt.</param>
	/// <param name="destination">The destination to save decryption result.</param>
	public void DecryptFile(string enryptedFile, string destination)
	{
		System.IO.Stream sourceStream = null;
		System.IO.Stream destinationStream = null;
		try
		{
			sourceStream = new System.IO.FileStream(enryptedFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			// An existing destination file is truncated. Output written before a decryption error
			// remains in the file.
			destinationStream = new System.IO.FileStream(destination, FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
			DecryptStream(sourceStream, destinationStream);
		}
		finally
		{
			if (sourceStream != null) sourceStream.Close();
			if (destinationStream != null) destinationStream.Close();
		}
	}
	#endregion
	#region Stream
	/// <summary>
	/// Encrypts the stream bytes.
	/// </summary>
	/// <param name="source">The source stream to encrypt bytes from.</param>
	/// <param name="destination">The destination stream to save encryption result to.</param>
	public void EnryptStream(System.IO.Stream source, System.IO.Stream destination)
	{
		// Any buffer size works, since CryptoStream holds back partial blocks until more data or
		// the final flush arrives.
		byte[] buffer = new byte[1024 * 4];
		int readCount;
		using (CryptoStream encrypter = new CryptoStream(destination, alg.CreateEncryptor(), CryptoStreamMode.Write))
		{
			while ((readCount = source.Read(buffer, 0, buffer.Length)) > 0) encrypter.Write(buffer, 0, readCount);
			// Disposing this CryptoStream also closes destination. Callers get the destination
			// stream back closed, so it cannot be written to afterwards.
			encrypter.FlushFinalBlock();
		}
	}

	/// <summary>
	/// Decrypts the stream bytes.
	/// </summary>
	/// <param name="source">The encrypted stream to decrypt.</param>
	/// <param name="destination">The destination stream to save decryption result to.</param>
	public void DecryptStream(System.IO.Stream source, System.IO.Stream destination)
	{
		byte[] buffer = new byte[1024 * 4];
		int readCount;
		using (CryptoStream decrypter = new CryptoStream(source, alg.CreateDecryptor(), CryptoStreamMode.Read))
		{
			while ((readCount = decrypter.Read(buffer, 0, buffer.Length)) > 0) destination.Write(buffer, 0, readCount);
		}
	}
	#endregion
	#endregion
    #region Utility Static Methods
    /// <summary>
    /// Converts the Hex string representation of byte array (f.e. 0A1B2E34) into the corresponding byte array. 
    /// </summary>
    /// <param name="s">The hex string to parse.</param>
    /// <returns>a parsed byte array</returns>
    public static byte[] HexStringToByteArray(string s)
    { return HexStringToByteArray(s, " ", "-", ":"); }
    /// <summary>
    /// Converts the Hex string representation of byte array (f.e 0A1B2E34) into the corresponding byte array.
    /// </summary>
    /// <param name="s">The string to parse</param>
    /// <param name="separator">The strings to be used as separators</param>
    /// <returns>a parsed byte array</returns>
    public static byte[] HexStringToByteArray(string s, params string[] separator)
    {
        var result = new System.Collections.Generic.List<byte>();
        // Runs of separators leave no empty tokens, so "0A--1B" parses the same as "0A-1B". An
        // input of only separators gives an empty array.
        foreach (string v in s.Split(separator, StringSplitOptions.RemoveEmptyEntries))
        {
            // Each token between separators is parsed on its own, and an odd-length token is
            // padded with a leading zero. For example, "ABC" becomes "0ABC", giving 0x0A and 0xBC,
            // and "A:B" gives 0x0A and 0x0B. A character that is not hex makes Convert.ToByte
            // throw a FormatException.
            string hex = v.Length % 2 == 0 ? v : "0" + v;
            for (int i = 0; i < hex.Length; i += 2) result.Add(Convert.ToByte(hex.Substring(i, 2), 16));
        }
        return result.ToArray();
    }
    /// <summary>
    /// Converts the byte array into a hex string separated by a dash
    /// </summary>
    /// <param name="val">The byte array to parse</param>
    /// <returns>A hex string representation of a byte array</returns>
    public static string ByteArrayToHexString(byte[] val)
    {
        return ByteArrayToHexString(val, "-");
    }
    /// <summary>
    /// Converts the byte array into a hex string representation using a defined separator
    /// </summary>
    /// <param name="val">The byte array to parse</param>
    /// <param name="separator">The string to be used to separate hex values</param>
    /// <returns>A hex string representation of a byte array</returns>
    public static string ByteArrayToHexString(byte[] val, string separator)
    {
        StringBuilder result = new StringBuilder();
        for (int n = 0; n < val.Length; n++)
        {
            // Always two uppercase digits, so 5 becomes "05". This keeps the output parseable by
            // HexStringToByteArray.
            result.AppendFormat("{0:X2}", val[n]);
            // The separator goes only between values. For example, {0x0A, 0x1B} gives "0A-1B", and
            // an empty array gives "".
            if (n < val.Length - 1) result.Append(separator);
        }
        return result.ToString();
    }
    #endregion
}
