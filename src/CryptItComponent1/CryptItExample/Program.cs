using System;

/// <summary>
/// Encrypts the text given on the command line, prints the key and the encrypted bytes as hex, then decrypts them
/// </summary>
class Program
{
	static void Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.WriteLine("Usage: CryptItExample <text> [algorithm name]");
			return;
		}
		// The optional second argument names the algorithm.
		using (var crypt = args.Length > 1 ? new CryptItComponent(args[1]) : new CryptItComponent())
		{
			byte[] encrypted = crypt.EncryptString(args[0]);
			// The key is printed because it changes on every run.
			Console.WriteLine("Key: " + CryptItComponent.ByteArrayToHexString(crypt.Key));
			Console.WriteLine("Encrypted: " + CryptItComponent.ByteArrayToHexString(encrypted));
			Console.WriteLine("Decrypted: " + crypt.DecryptString(encrypted));
		}
	}
}
