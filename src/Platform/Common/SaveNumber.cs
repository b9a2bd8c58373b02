using System;
using System.IO;

/**
 * Represents a numeric save value (ints and floats).
 * Kept as a double, so ints and floats both come back exactly as saved.
 */
public class SaveNumber : SaveValue, IBinarizable
{
	// default constructor
	public SaveNumber()
	{
	}
	
	// create from value
	public SaveNumber(double val)
	{
		Value = val;
	}
	
	// value
	public double Value { get; set; }
	
	// writes binarily
	public void WriteBinary(BinaryWriter writer)
	{
		writer.Write((byte) Types.NumberValue);
		writer.Write(Value);
	}
	
	// reads a binary format
	public void ReadBinary(BinaryReader reader)
	{
		Value = reader.ReadDouble();
	}
}
