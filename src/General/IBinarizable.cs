using UnityEngine;
using System.IO;


/// <summary>
/// Binary serialization contract: ReadBinary must read fields in the same order and types that
/// WriteBinary writes them.
/// </summary>
public interface IBinarizable {
	
	void WriteBinary(BinaryWriter writer);
	
	void ReadBinary(BinaryReader reader); // Must be initialized with data		
	
}
