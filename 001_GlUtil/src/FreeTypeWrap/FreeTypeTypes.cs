using System;

namespace FreeTypeWrap {
/// <summary>
/// FreeType's scalar types, each one field of the native width on 64-bit Linux (C long is 64
/// bits there), so the structs that hold them keep FreeType's layout when marshalled. Shared by
/// both parts; the conversions are those the call sites use.
/// </summary>
public struct FT_Pos {
	private long _value;
	public static implicit operator FT_Pos( long value ) { return new FT_Pos { _value = value }; }
	public static implicit operator long( FT_Pos value ) { return value._value; }
}

public struct FT_Fixed {
	private long _value;
}

public struct FT_F26Dot6 {
	private long _value;
	public static implicit operator FT_F26Dot6( long value ) { return new FT_F26Dot6 { _value = value }; }
}

public struct FT_Angle {
	private long _value;
}

public struct FT_Long {
	private long _value;
	public static implicit operator FT_Long( long value ) { return new FT_Long { _value = value }; }
	public static implicit operator long( FT_Long value ) { return value._value; }
}

public struct FT_ULong {
	private ulong _value;
	public static implicit operator FT_ULong( ulong value ) { return new FT_ULong { _value = value }; }
}

public struct FT_Int {
	private int _value;
	public static implicit operator FT_Int( int value ) { return new FT_Int { _value = value }; }
	public static implicit operator int( FT_Int value ) { return value._value; }
}

public struct FT_Int32 {
	private int _value;
	public static implicit operator FT_Int32( int value ) { return new FT_Int32 { _value = value }; }
	public static explicit operator FT_Int32( uint value ) { return new FT_Int32 { _value = (int)value }; }
	public static implicit operator int( FT_Int32 value ) { return value._value; }
}

public struct FT_UInt {
	private uint _value;
	public static implicit operator FT_UInt( uint value ) { return new FT_UInt { _value = value }; }
	public static implicit operator FT_UInt( FT_UShort value ) { return new FT_UInt { _value = (ushort)value }; }
	public static implicit operator uint( FT_UInt value ) { return value._value; }
}

public struct FT_Short {
	private short _value;
	public static implicit operator FT_Short( short value ) { return new FT_Short { _value = value }; }
	public static implicit operator short( FT_Short value ) { return value._value; }
}

public struct FT_UShort {
	private ushort _value;
	public static implicit operator ushort( FT_UShort value ) { return value._value; }
}

public struct FT_Byte {
	private byte _value;
}

public struct FT_Bool {
	private byte _value;
	public static implicit operator FT_Bool( bool value ) { return new FT_Bool { _value = (byte)(value ? 1 : 0) }; }
}

/// <summary>
/// An opaque handle to a library instance.
/// </summary>
public struct FT_Library {
	private IntPtr _handle;
}

} // namespace
