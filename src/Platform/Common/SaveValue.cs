using System;
using System.IO;

/**
 * Base of every value kept in a save document (objects, arrays, strings, bools and numbers).
 * Each kind writes its type byte followed by its data (IBinarizable); readers read the type
 * byte, create the value with Instantiate and let it read its data.
 */
public abstract class SaveValue
{
	/**
	 * Kinds of save values, as written in the binary format (one byte).
	 */
	public enum Types
	{
		Invalid = 0,
		Object = 1,
		Array = 2,
		StringValue = 3,
		NumberValue = 4,
		BoolValue = 5
	}
	
	/**
	 * Creates an empty value of a type read from a binary save.
	 *
	 * @param type type byte read from the save
	 * @return the new value, ready to read its data
	 */
	public static SaveValue Instantiate(int type)
	{
		switch((Types) type)
		{
			case Types.Object:
				return new SaveObject();
			case Types.Array:
				return new SaveArray();
			case Types.StringValue:
				return new SaveString();
			case Types.NumberValue:
				return new SaveNumber();
			case Types.BoolValue:
				return new SaveBool();
		}
		
		throw new InvalidDataException("Unknown save value type: " + type);
	}
	
	// converts from int
	public static implicit operator SaveValue(int val)
	{
		return new SaveNumber(val);
	}
	
	// converts from float
	public static implicit operator SaveValue(float val)
	{
		return new SaveNumber(val);
	}
	
	// converts from bool
	public static implicit operator SaveValue(bool val)
	{
		return new SaveBool(val);
	}
	
	// converts from string
	public static implicit operator SaveValue(string val)
	{
		return new SaveString(val);
	}
	
	// converts to int (a number is rounded to the nearest integer)
	public static explicit operator int(SaveValue val)
	{
		SaveNumber number = val as SaveNumber;
		
		if(number == null)
		{
			throw new InvalidCastException("Save value is not a number: " + Describe(val));
		}
		
		return (int) Math.Round(number.Value, MidpointRounding.AwayFromZero);
	}
	
	// converts to bool
	public static explicit operator bool(SaveValue val)
	{
		SaveBool boolean = val as SaveBool;
		
		if(boolean == null)
		{
			throw new InvalidCastException("Save value is not a bool: " + Describe(val));
		}
		
		return boolean.Value;
	}
	
	// converts to string (no value gives null)
	public static explicit operator string(SaveValue val)
	{
		if(val == null)
		{
			return null;
		}
		
		SaveString str = val as SaveString;
		
		if(str == null)
		{
			throw new InvalidCastException("Save value is not a string: " + Describe(val));
		}
		
		return str.Value;
	}
	
	// names a value for error messages
	private static string Describe(SaveValue val)
	{
		return val != null ? val.GetType().Name : "no value";
	}
}
