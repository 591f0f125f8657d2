using System.IO;

namespace RenvoTec
{
	/// <summary>
	/// A class that writes and reads its own fields for the DravatroSerializerClass serializers.
	/// </summary>
	public interface IDravatroSerializable
	{
		IDravatroSerializable ReadBinary(BinaryReader aBinReader);
		void WriteBinary(BinaryWriter aBinWriter);
	}
}
