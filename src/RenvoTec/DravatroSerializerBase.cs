/*
 * Converts values to and from binary streams through BinaryReader and BinaryWriter. GetReadWriter
 * maps a type to an extender object that reads and writes that type's fields in a fixed order. The
 * generic serializer classes each keep one extender per closed type in a static field and forward
 * Read and Write to it. Objects implementing IDravatroSerializable are written as their runtime
 * type's full name followed by their own WriteBinary output, and are read back by resolving that
 * name and creating an instance. The stream holds no per-field tags, only counts, string lengths
 * and type names, so a read must call the same serializers in the same order as the write.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;

namespace RenvoTec
{
	/// <summary>
	/// A base class for all DravatroSerializer classes.
	/// </summary>
	public class DravatroSerializerBase
	{
		/// <summary>
		/// All serialization type extender must inherit this interface for "class".
		/// </summary>
		public interface ISerializationTypeExtenderClass<T>
			where T : IDravatroSerializable, new()
		{
			IDravatroSerializable FromBinStream(BinaryReader aBinRdr, out T aValue);
			void ToBinStream(BinaryWriter aBinWrt, T aValue);
		}

		/// <summary>
		/// All serialization type extender must inherit this interface for "struct".
		/// </summary>
		public interface ISerializationTypeExtender<T>
		{
			/// <summary>
			/// Implementations assign the decoded value to aValue and also return it, so a caller
			/// may use either one; every extender overwrites all fields or replaces the whole
			/// value, so what aValue held before never shows in the result.
			/// </summary>
			T FromBinStream(BinaryReader aBinRdr, ref T aValue);
			/// <summary>
			/// Must write exactly the bytes FromBinStream consumes, in the same order, or every
			/// later read from the same stream is misaligned.
			/// </summary>
			void ToBinStream(BinaryWriter aBinWrt, T aValue);
		}

		/// <summary>
		/// Builds the exception that GetReadWriter throws when no extender matches, without
		/// throwing it; the message carries the type's ToString form.
		/// </summary>
		protected static RenvoTecException CreateUnsuportedTypeException(Type aType)
		{
			return new RenvoTecException(String.Format("Type {0} is not supported by RenvoTec.", aType.ToString()));
		}

		/// <summary>
		/// Logs a Unity warning with the type, whether it is an array, and its element type, which
		/// prints empty for non-array types; these are the properties the array branches of
		/// GetReadWriter test.
		/// </summary>
		protected static void LogTypeInfo(Type aType)
		{
			Debug.LogWarning("Type: " + aType + "; IsArray: " + aType.IsArray + "; ElementType: " + aType.GetElementType());
		}

		/// <summary>
		/// Compares typeof(TType) against each supported type in turn and creates a fresh extender
		/// for the first match; the cast to the interface for TType succeeds because that type was
		/// just matched. For example, GetReadWriter&lt;Int32&gt;() passes the SByte, Byte, Char and
		/// 16-bit checks and returns an Int32SrzExtender. A type with no branch, including any
		/// other array element type, reaches the throw at the end.
		/// </summary>
		protected static ISerializationTypeExtender<TType> GetReadWriter<TType>()
		{
			Type lType = typeof(TType);

			if(lType == typeof(SByte)) return new SByteSrzExtender() as ISerializationTypeExtender<TType>;
			if(lType == typeof(Byte))  return new ByteSrzExtender()  as ISerializationTypeExtender<TType>;
			if(lType == typeof(Char))  return new CharSrzExtender()  as ISerializationTypeExtender<TType>;

			if(lType == typeof(Int16))  return new Int16SrzExtender()  as ISerializationTypeExtender<TType>;
			if(lType == typeof(UInt16)) return new UInt16SrzExtender() as ISerializationTypeExtender<TType>;

			if(lType == typeof(Int32))  return new Int32SrzExtender()  as ISerializationTypeExtender<TType>;
			if(lType == typeof(UInt32)) return new UInt32SrzExtender() as ISerializationTypeExtender<TType>;

			if(lType == typeof(Int64))  return new Int64SrzExtender()  as ISerializationTypeExtender<TType>;
			if(lType == typeof(UInt64)) return new UInt64SrzExtender() as ISerializationTypeExtender<TType>;

			if(lType == typeof(Single)) return new SingleSrzExtender() as ISerializationTypeExtender<TType>;
			if(lType == typeof(Double)) return new DoubleSrzExtender() as ISerializationTypeExtender<TType>;

			if(lType == typeof(Decimal)) return new DecimalSrzExtender() as ISerializationTypeExtender<TType>;

			if(lType == typeof(Boolean)) return new BooleanSrzExtender() as ISerializationTypeExtender<TType>;

			if(lType == typeof(String)) return new StringSrzExtender() as ISerializationTypeExtender<TType>;

			// Unity extensions.

			if(lType == typeof(Vector2)) return new Vector2SrzExtender() as ISerializationTypeExtender<TType>;
			if(lType == typeof(Vector3)) return new Vector3SrzExtender() as ISerializationTypeExtender<TType>;
			if(lType == typeof(Vector4)) return new Vector4SrzExtender() as ISerializationTypeExtender<TType>;

			if(lType == typeof(Quaternion)) return new QuaternionSrzExtender() as ISerializationTypeExtender<TType>;
			if(lType == typeof(Matrix4x4)) return new Matrix4x4SrzExtender() as ISerializationTypeExtender<TType>;

			if(lType == typeof(Color))   return new ColorSrzExtender()   as ISerializationTypeExtender<TType>;
			if(lType == typeof(Color32)) return new Color32SrzExtender() as ISerializationTypeExtender<TType>;


			// Unity array extensions.

			if(lType.IsArray && lType.GetElementType() == typeof(Byte)) return new ByteArraySrzExtender() as ISerializationTypeExtender<TType>;
			// Arrays are matched only by their element type, so Int32[] lands here and its
			// extender writes a count followed by the items.
			if(lType.IsArray && lType.GetElementType() == typeof(Int32)) return new IntArraySrzExtender() as ISerializationTypeExtender<TType>;
			if(lType.IsArray && lType.GetElementType() == typeof(Vector2)) return new Vector2ArraySrzExtender() as ISerializationTypeExtender<TType>;

			// Callers that store the result in a static field hit this exception the first time
			// their generic class is used.
			throw CreateUnsuportedTypeException(typeof(TType));
		}

		/// <summary>
		/// Each extender implements its interface explicitly, so its methods can only be called
		/// through an interface reference, such as the one GetReadWriter returns.
		/// </summary>
		protected class BooleanSrzExtender : ISerializationTypeExtender<Boolean>
		{
			Boolean ISerializationTypeExtender<Boolean>.FromBinStream(BinaryReader aBinRdr, ref Boolean aValue)
			{
				// ReadBoolean consumes one byte and treats any nonzero byte as true, while the
				// writer emits 1 or 0.
				return aValue = aBinRdr.ReadBoolean();
			}

			void ISerializationTypeExtender<Boolean>.ToBinStream(BinaryWriter aBinWrt, Boolean aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class SByteSrzExtender : ISerializationTypeExtender<SByte>
		{
			SByte ISerializationTypeExtender<SByte>.FromBinStream(BinaryReader aBinRdr, ref SByte aValue)
			{
				return aValue = aBinRdr.ReadSByte();
			}

			void ISerializationTypeExtender<SByte>.ToBinStream(BinaryWriter aBinWrt, SByte aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class ByteSrzExtender : ISerializationTypeExtender<Byte>
		{
			Byte ISerializationTypeExtender<Byte>.FromBinStream(BinaryReader aBinRdr, ref Byte aValue)
			{
				return aValue = aBinRdr.ReadByte();
			}

			void ISerializationTypeExtender<Byte>.ToBinStream(BinaryWriter aBinWrt, Byte aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class CharSrzExtender : ISerializationTypeExtender<Char>
		{
			Char ISerializationTypeExtender<Char>.FromBinStream(BinaryReader aBinRdr, ref Char aValue)
			{
				// ReadChar decodes one character with the reader's encoding, so the byte count
				// depends on that encoding and on the character, for example one byte for 'A'
				// under UTF-8; the writer must use the same encoding.
				return aValue = aBinRdr.ReadChar();
			}

			void ISerializationTypeExtender<Char>.ToBinStream(BinaryWriter aBinWrt, Char aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class Int16SrzExtender : ISerializationTypeExtender<Int16>
		{
			Int16 ISerializationTypeExtender<Int16>.FromBinStream(BinaryReader aBinRdr, ref Int16 aValue)
			{
				// Two bytes, little-endian, which is how BinaryWriter always writes integers.
				return aValue = aBinRdr.ReadInt16();
			}

			void ISerializationTypeExtender<Int16>.ToBinStream(BinaryWriter aBinWrt, Int16 aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class UInt16SrzExtender : ISerializationTypeExtender<UInt16>
		{
			UInt16 ISerializationTypeExtender<UInt16>.FromBinStream(BinaryReader aBinRdr, ref UInt16 aValue)
			{
				return aValue = aBinRdr.ReadUInt16();
			}

			void ISerializationTypeExtender<UInt16>.ToBinStream(BinaryWriter aBinWrt, UInt16 aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class Int32SrzExtender : ISerializationTypeExtender<Int32>
		{
			Int32 ISerializationTypeExtender<Int32>.FromBinStream(BinaryReader aBinRdr, ref Int32 aValue)
			{
				// Four bytes; this same form prefixes every array count and collection count in
				// this file.
				return aValue = aBinRdr.ReadInt32();
			}

			void ISerializationTypeExtender<Int32>.ToBinStream(BinaryWriter aBinWrt, Int32 aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class UInt32SrzExtender : ISerializationTypeExtender<UInt32>
		{
			UInt32 ISerializationTypeExtender<UInt32>.FromBinStream(BinaryReader aBinRdr, ref UInt32 aValue)
			{
				return aValue = aBinRdr.ReadUInt32();
			}

			void ISerializationTypeExtender<UInt32>.ToBinStream(BinaryWriter aBinWrt, UInt32 aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class Int64SrzExtender : ISerializationTypeExtender<Int64>
		{
			Int64 ISerializationTypeExtender<Int64>.FromBinStream(BinaryReader aBinRdr, ref Int64 aValue)
			{
				return aValue = aBinRdr.ReadInt64();
			}

			void ISerializationTypeExtender<Int64>.ToBinStream(BinaryWriter aBinWrt, Int64 aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class UInt64SrzExtender : ISerializationTypeExtender<UInt64>
		{
			UInt64 ISerializationTypeExtender<UInt64>.FromBinStream(BinaryReader aBinRdr, ref UInt64 aValue)
			{
				return aValue = aBinRdr.ReadUInt64();
			}

			void ISerializationTypeExtender<UInt64>.ToBinStream(BinaryWriter aBinWrt, UInt64 aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class SingleSrzExtender : ISerializationTypeExtender<Single>
		{
			Single ISerializationTypeExtender<Single>.FromBinStream(BinaryReader aBinRdr, ref Single aValue)
			{
				// Four IEEE 754 bytes; every Unity vector, quaternion, matrix and Color component
				// below is stored this way.
				return aValue = aBinRdr.ReadSingle();
			}

			void ISerializationTypeExtender<Single>.ToBinStream(BinaryWriter aBinWrt, Single aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class DoubleSrzExtender : ISerializationTypeExtender<Double>
		{
			Double ISerializationTypeExtender<Double>.FromBinStream(BinaryReader aBinRdr, ref Double aValue)
			{
				return aValue = aBinRdr.ReadDouble();
			}

			void ISerializationTypeExtender<Double>.ToBinStream(BinaryWriter aBinWrt, Double aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class DecimalSrzExtender : ISerializationTypeExtender<Decimal>
		{
			Decimal ISerializationTypeExtender<Decimal>.FromBinStream(BinaryReader aBinRdr, ref Decimal aValue)
			{
				// A decimal takes sixteen bytes.
				return aValue = aBinRdr.ReadDecimal();
			}

			void ISerializationTypeExtender<Decimal>.ToBinStream(BinaryWriter aBinWrt, Decimal aValue)
			{
				aBinWrt.Write(aValue);
			}
		}

		protected class StringSrzExtender : ISerializationTypeExtender<String>
		{
			String ISerializationTypeExtender<String>.FromBinStream(BinaryReader aBinRdr, ref String aValue)
			{
				// ReadString first reads a 7-bit-encoded byte length and then that many bytes in
				// the reader's encoding; "abc" under UTF-8 is the length byte 3 followed by three
				// bytes.
				return aValue = aBinRdr.ReadString();
			}

			void ISerializationTypeExtender<String>.ToBinStream(BinaryWriter aBinWrt, String aValue)
			{
				// BinaryWriter throws on a null string, so a null value cannot be stored through
				// this extender.
				aBinWrt.Write(aValue);
			}
		}

		// Unity extensions.

		protected class Vector2SrzExtender : ISerializationTypeExtender<Vector2>
		{
			Vector2 ISerializationTypeExtender<Vector2>.FromBinStream(BinaryReader aBinRdr, ref Vector2 aValue)
			{
				// Read in x, y order to match ToBinStream, eight bytes in all.
				aValue.x = aBinRdr.ReadSingle();
				aValue.y = aBinRdr.ReadSingle();
	 
				return aValue;
			}

			void ISerializationTypeExtender<Vector2>.ToBinStream(BinaryWriter aBinWrt, Vector2 aValue)
			{
				aBinWrt.Write(aValue.x);
				aBinWrt.Write(aValue.y);
			}
		}

		protected class Vector2ArraySrzExtender : ISerializationTypeExtender<Vector2[]>
		{
			Vector2[] ISerializationTypeExtender<Vector2[]>.FromBinStream(BinaryReader aBinRdr, ref Vector2[] aValue)
			{
				// The count is used as read: a negative count makes the allocation throw, and a
				// count larger than the remaining data makes ReadSingle throw at the end of the
				// stream.
				Int32 lLength = aBinRdr.ReadInt32();
				aValue = new Vector2[lLength];

				for(Int32 i=0; i<lLength; ++i)
				{
					// Array elements are variables, so their components can be set in place
					// through the indexer.
					aValue[i].x = aBinRdr.ReadSingle();
					aValue[i].y = aBinRdr.ReadSingle();
				}

				return aValue;
			}

			void ISerializationTypeExtender<Vector2[]>.ToBinStream(BinaryWriter aBinWrt, Vector2[] aValue)
			{
				// The layout is the count followed by x and y for each element, so two points take
				// 4 + 2×8 = 20 bytes.
				aBinWrt.Write(aValue.Length);

				for(Int32 i=0; i<aValue.Length; ++i)
				{
					aBinWrt.Write(aValue[i].x);
					aBinWrt.Write(aValue[i].y);
				}
			}
		}

		protected class Vector3SrzExtender : ISerializationTypeExtender<Vector3>
		{
			Vector3 ISerializationTypeExtender<Vector3>.FromBinStream(BinaryReader aBinRdr, ref Vector3 aValue)
			{
				// Three floats, twelve bytes, in x, y, z order.
				aValue.x = aBinRdr.ReadSingle();
				aValue.y = aBinRdr.ReadSingle();
				aValue.z = aBinRdr.ReadSingle();
	 
				return aValue;
			}

			void ISerializationTypeExtender<Vector3>.ToBinStream(BinaryWriter aBinWrt, Vector3 aValue)
			{
				aBinWrt.Write(aValue.x);
				aBinWrt.Write(aValue.y);
				aBinWrt.Write(aValue.z);
			}
		}

		protected class Vector4SrzExtender : ISerializationTypeExtender<Vector4>
		{
			Vector4 ISerializationTypeExtender<Vector4>.FromBinStream(BinaryReader aBinRdr, ref Vector4 aValue)
			{
				// Vector4 and Quaternion share the same sixteen-byte x, y, z, w layout, so the
				// bytes alone do not show which one was written.
				aValue.x = aBinRdr.ReadSingle();
				aValue.y = aBinRdr.ReadSingle();
				aValue.z = aBinRdr.ReadSingle();
				aValue.w = aBinRdr.ReadSingle();
	 
				return aValue;
			}

			void ISerializationTypeExtender<Vector4>.ToBinStream(BinaryWriter aBinWrt, Vector4 aValue)
			{
				aBinWrt.Write(aValue.x);
				aBinWrt.Write(aValue.y);
				aBinWrt.Write(aValue.z);
				aBinWrt.Write(aValue.w);
			}
		}

		protected class QuaternionSrzExtender : ISerializationTypeExtender<Quaternion>
		{
			Quaternion ISerializationTypeExtender<Quaternion>.FromBinStream(BinaryReader aBinRdr, ref Quaternion aValue)
			{
				aValue.x = aBinRdr.ReadSingle();
				aValue.y = aBinRdr.ReadSingle();
				aValue.z = aBinRdr.ReadSingle();
				aValue.w = aBinRdr.ReadSingle();
	 
				return aValue;
			}

			void ISerializationTypeExtender<Quaternion>.ToBinStream(BinaryWriter aBinWrt, Quaternion aValue)
			{
				aBinWrt.Write(aValue.x);
				aBinWrt.Write(aValue.y);
				aBinWrt.Write(aValue.z);
				aBinWrt.Write(aValue.w);
			}
		}

		protected class Matrix4x4SrzExtender : ISerializationTypeExtender<Matrix4x4>
		{
			Matrix4x4 ISerializationTypeExtender<Matrix4x4>.FromBinStream(BinaryReader aBinRdr, ref Matrix4x4 aValue)
			{
				// Unity names elements m<row><column>, so this order reads column 0 first and then
				// columns 1 to 3: sixteen floats, 64 bytes, column by column.
				aValue.m00 = aBinRdr.ReadSingle();
				aValue.m10 = aBinRdr.ReadSingle();
				aValue.m20 = aBinRdr.ReadSingle();
				aValue.m30 = aBinRdr.ReadSingle();

				aValue.m01 = aBinRdr.ReadSingle();
				aValue.m11 = aBinRdr.ReadSingle();
				aValue.m21 = aBinRdr.ReadSingle();
				aValue.m31 = aBinRdr.ReadSingle();

				aValue.m02 = aBinRdr.ReadSingle();
				aValue.m12 = aBinRdr.ReadSingle();
				aValue.m22 = aBinRdr.ReadSingle();
				aValue.m32 = aBinRdr.ReadSingle();

				aValue.m03 = aBinRdr.ReadSingle();
				aValue.m13 = aBinRdr.ReadSingle();
				aValue.m23 = aBinRdr.ReadSingle();
				aValue.m33 = aBinRdr.ReadSingle();
	 
				return aValue;
			}

			void ISerializationTypeExtender<Matrix4x4>.ToBinStream(BinaryWriter aBinWrt, Matrix4x4 aValue)
			{
				// Must keep the same column-by-column order that FromBinStream reads.
				aBinWrt.Write(aValue.m00);
				aBinWrt.Write(aValue.m10);
				aBinWrt.Write(aValue.m20);
				aBinWrt.Write(aValue.m30);
				
				aBinWrt.Write(aValue.m01);
				aBinWrt.Write(aValue.m11);
				aBinWrt.Write(aValue.m21);
				aBinWrt.Write(aValue.m31);
				
				aBinWrt.Write(aValue.m02);
				aBinWrt.Write(aValue.m12);
				aBinWrt.Write(aValue.m22);
				aBinWrt.Write(aValue.m32);
				
				aBinWrt.Write(aValue.m03);
				aBinWrt.Write(aValue.m13);
				aBinWrt.Write(aValue.m23);
				aBinWrt.Write(aValue.m33);
			}
		}

		protected class ColorSrzExtender : ISerializationTypeExtender<Color>
		{
			Color ISerializationTypeExtender<Color>.FromBinStream(BinaryReader aBinRdr, ref Color aValue)
			{
				// Color is four floats, 16 bytes, in r, g, b, a order; Color32 below stores each
				// channel as a single byte.
				aValue.r = aBinRdr.ReadSingle();
				aValue.g = aBinRdr.ReadSingle();
				aValue.b = aBinRdr.ReadSingle();
				aValue.a = aBinRdr.ReadSingle();
	 
				return aValue;
			}

			void ISerializationTypeExtender<Color>.ToBinStream(BinaryWriter aBinWrt, Color aValue)
			{
				aBinWrt.Write(aValue.r);
				aBinWrt.Write(aValue.g);
				aBinWrt.Write(aValue.b);
				aBinWrt.Write(aValue.a);
			}
		}

		protected class Color32SrzExtender : ISerializationTypeExtender<Color32>
		{
			Color32 ISerializationTypeExtender<Color32>.FromBinStream(BinaryReader aBinRdr, ref Color32 aValue)
			{
				// Each channel is one byte, four bytes in all, holding the 0–255 value directly.
				aValue.r = aBinRdr.ReadByte();
				aValue.g = aBinRdr.ReadByte();
				aValue.b = aBinRdr.ReadByte();
				aValue.a = aBinRdr.ReadByte();
	 
				return aValue;
			}

			void ISerializationTypeExtender<Color32>.ToBinStream(BinaryWriter aBinWrt, Color32 aValue)
			{
				aBinWrt.Write(aValue.r);
				aBinWrt.Write(aValue.g);
				aBinWrt.Write(aValue.b);
				aBinWrt.Write(aValue.a);
			}
		}

		protected class ByteArraySrzExtender : ISerializationTypeExtender<Byte[]>
		{
			Byte[] ISerializationTypeExtender<Byte[]>.FromBinStream(BinaryReader aBinRdr, ref Byte[] aValue)
			{
				Int32 lLength = aBinRdr.ReadInt32();
				// ReadBytes returns a shorter array instead of throwing when the stream ends
				// early, so truncated data shows up as an array shorter than the stored count.
				aValue = aBinRdr.ReadBytes(lLength);
				return aValue;
			}

			void ISerializationTypeExtender<Byte[]>.ToBinStream(BinaryWriter aBinWrt, Byte[] aValue)
			{
				// The count is written first, then the raw bytes in one call; {7, 9} becomes the
				// four bytes of Int32 2 followed by 7 and 9.
				aBinWrt.Write(aValue.Length);
				aBinWrt.Write(aValue);
			}
		}

		protected class IntArraySrzExtender : ISerializationTypeExtender<Int32[]>
		{
			Int32[] ISerializationTypeExtender<Int32[]>.FromBinStream(BinaryReader aBinRdr, ref Int32[] aValue)
			{
				// Same layout as the byte array, but each item is a four-byte Int32, so n items
				// take 4 + 4n bytes.
				Int32 lLength = aBinRdr.ReadInt32();
				
				aValue = new Int32[lLength];
				
				for(Int32 i=0; i<lLength; ++i)
				{
					aValue[i] = aBinRdr.ReadInt32();
				}
				
				return aValue;
			}
			
			void ISerializationTypeExtender<Int32[]>.ToBinStream(BinaryWriter aBinWrt, Int32[] aValue)
			{
				aBinWrt.Write(aValue.Length);
				
				for(Int32 i=0; i<aValue.Length; ++i)
				{
					aBinWrt.Write(aValue[i]);
				}
			}
		}

		protected class IntIntArraySrzExtender : ISerializationTypeExtender<Int32[][]>
		{
			Int32[][] ISerializationTypeExtender<Int32[][]>.FromBinStream(BinaryReader aBinRdr, ref Int32[][] aValue)
			{
				// Jagged layout: the outer count, then each row's own count and items. {{1,2},{}}
				// is stored as 2, 2, 1, 2, 0, which is five Int32 values or 20 bytes.
				Int32 lLength = aBinRdr.ReadInt32();
				
				aValue = new Int32[lLength][];
				
				for(Int32 i=0; i<lLength; ++i)

				{
					Int32 lSubLength = aBinRdr.ReadInt32();
					// Each row is sized from its own prefix, so rows may differ in length.
					Int32[] lTmpArr = new Int32[lSubLength];

					for(Int32 j=0; j<lSubLength; ++j)

					{
						lTmpArr[j] = aBinRdr.ReadInt32();
					}

					aValue[i] = lTmpArr;
				}
				
				return aValue;
			}
			
			void ISerializationTypeExtender<Int32[][]>.ToBinStream(BinaryWriter aBinWrt, Int32[][] aValue)
			{
				aBinWrt.Write(aValue.Length);
				
				for(Int32 i=0; i<aValue.Length; ++i)
				{
					// A null row throws here, after the earlier rows have already been written.
					aBinWrt.Write(aValue[i].Length);

					for(Int32 j=0; j<aValue[i].Length; ++j)

					{
						aBinWrt.Write(aValue[i][j]);
					}
				}
			}
		}

		// Extensions for just enough reflection.

		protected class SelfSupportedSrzExtender<TType> : ISerializationTypeExtenderClass<TType>
			where TType : IDravatroSerializable, new()
		{
			IDravatroSerializable ISerializationTypeExtenderClass<TType>.FromBinStream(BinaryReader aBinRdr, out TType aValue)
			{
				// A fresh instance from the parameterless constructor receives the data; the out
				// parameter holds that instance, and the return value is whatever ReadBinary
				// returns.
				aValue = new TType();
				return aValue.ReadBinary(aBinRdr);
			}

			void ISerializationTypeExtenderClass<TType>.ToBinStream(BinaryWriter aBinWrt, TType aValue)
			{
				// Writes no type name, so the reader must already know the exact type.
				aValue.WriteBinary(aBinWrt);
			}
		}
	}

	/// <summary>
	/// A serializer for "struct".
	/// </summary>
	public class DravatroSerializer<TValue> : DravatroSerializerBase
	{
		/// <summary>
		/// Chosen once per closed generic type during type initialization. For an unsupported
		/// TValue, the RenvoTecException from GetReadWriter surfaces as a
		/// TypeInitializationException, and every later use of that closed type throws again.
		/// </summary>
		private static ISerializationTypeExtender<TValue> mValSrzTypeExt = GetReadWriter<TValue>();

		public static TValue Read(BinaryReader aBinReader, ref TValue aValue)
		{
			// Adds no framing; the stream holds only the extender's bytes for TValue, so the
			// reader must use the same TValue the writer used.
			return mValSrzTypeExt.FromBinStream(aBinReader, ref aValue);
		}

		public static void Write(BinaryWriter aBinWriter, TValue aValue)
		{
			mValSrzTypeExt.ToBinStream(aBinWriter, aValue);
		}
	}

	/// <summary>
	/// A serializer for "class" (more specifically, a class implements IDravatroSerializable).
	/// </summary>
	public class DravatroSerializerClass<TValue> : DravatroSerializerBase
		where TValue : IDravatroSerializable, new()
	{
		private static ISerializationTypeExtenderClass<TValue> mValSrzTypeExt = new SelfSupportedSrzExtender<TValue>();

		public static TValue Read(BinaryReader aBinReader, out TValue aValue)
		{
			// This name is the runtime type's full name written by Write, not TValue's, so a
			// derived type is restored as itself.
			String lTypeName = aBinReader.ReadString();
			// Type.GetType with a name that lacks an assembly searches only the calling assembly
			// and the core library.
			System.Type lType = System.Type.GetType(lTypeName);

			// The name is written without its assembly, so a type of another assembly is looked up
			// in each loaded one.
			foreach(System.Reflection.Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Once a match is found, later assemblies are skipped, so if two loaded assemblies
				// define the same full name, the first in GetAssemblies order wins.
				if(lType == null)
				{
					lType = lAssembly.GetType(lTypeName);
				}
			}

			// Only a resolved type assignable to TValue gets past this check and is created.
			if(lType == null || !typeof(TValue).IsAssignableFrom(lType))
			{
				throw new RenvoTecException(String.Format("Type {0} cannot be read as {1} by RenvoTec.", lTypeName, typeof(TValue).ToString()));
			}

			// Creates the resolved runtime type, which needs a public parameterless constructor;
			// the new() constraint checks only TValue itself.
			aValue = (TValue)Activator.CreateInstance(lType);
			// The return value of ReadBinary is not used here; the created instance is what gets
			// returned.
			aValue.ReadBinary(aBinReader);

			return aValue;
		}

		public static void Write(BinaryWriter aBinWriter, TValue aValue)
		{
			// Each object costs a length-prefixed name string in addition to its own data.
			aBinWriter.Write(aValue.GetType().FullName);
			aValue.WriteBinary(aBinWriter);
		}
	}

	/// <summary>
	/// A serializer for collections in general.
	/// </summary>
	public class DravatroSerializer<TCollection, TValue> : DravatroSerializerBase
		where TCollection : ICollection<TValue>, IEnumerable<TValue>, new()
	{
		private static ISerializationTypeExtender<TValue> mValSrzTypeExt = GetReadWriter<TValue>();

		public static TCollection Read(BinaryReader aBinReader, ref TCollection aCollection)
		{
			try
			{
				// Items are appended to the collection passed in, not to a new one, so existing
				// contents stay and a null collection fails inside the try.
				ICollection<TValue> lColl = aCollection;

				// A negative count makes the loop run zero times, so the collection comes back
				// unchanged.
				Int32 lCount = aBinReader.ReadInt32();
				// One temporary is reused for every item; each FromBinStream call overwrites it
				// and returns the value that gets added.
				TValue lTemp = default(TValue);

				for(Int32 i=0; i<lCount; ++i)
				{
					lColl.Add(
						mValSrzTypeExt.FromBinStream(aBinReader, ref lTemp)
					);
				}
			}
			catch(Exception lEx)
			{
				// Any failure, including the stream ending partway through, is rethrown as
				// RenvoTecException with the original as the inner exception; items added before
				// the failure remain in the collection.
				throw new RenvoTecException("Something went wrong in RenvoTec. Check the inner exception.", lEx);
			}
			
			return aCollection;
		}
	}

	/// <summary>
	/// A serializer for collections in general.
	/// </summary>
	public class DravatroSerializerClass<TCollection, TValue> : DravatroSerializerBase
		where TCollection : ICollection<TValue>, new()
		where TValue : IDravatroSerializable, new()
	{
		public static TCollection Read(BinaryReader aBinReader, out TCollection aCollection)
		{
			try
			{
				// A new collection is created here, unlike in the struct collection reader, so
				// earlier contents never carry over.
				aCollection = new TCollection();

				Int32 lCount = aBinReader.ReadInt32();
				TValue lTemp = default(TValue);

				for(Int32 i=0; i<lCount; ++i)
				{
					// Each element passes through DravatroSerializerClass<TValue>.Read and carries
					// its own type name, so elements of different derived types can share one
					// collection.
					aCollection.Add(
						DravatroSerializerClass<TValue>.Read(aBinReader, out lTemp)
					);
				}
			}
			catch(Exception lEx)
			{
				// The out parameter already refers to the partly filled collection when this is
				// thrown.
				throw new RenvoTecException("Something went wrong in RenvoTec. Check the inner exception.", lEx);
			}
			
			return aCollection;
		}

		public static void Write(BinaryWriter aBinWriter, TCollection aCollection)
		{
			try
			{
				// The count comes from Count and the items come from enumeration; Read expects
				// exactly that many elements, so the two must agree.
				aBinWriter.Write(aCollection.Count);

				foreach(TValue lVal in aCollection)
				{
					// A null element throws from GetType inside Write, and that exception is
					// wrapped below.
					DravatroSerializerClass<TValue>.Write(aBinWriter, lVal);
				}
			}
			catch(Exception lEx)
			{
				// Bytes written before the failure stay in the stream, so the output is incomplete
				// after this exception.
				throw new RenvoTecException("Something went wrong in RenvoTec. Check the inner exception.", lEx);
			}
		}
	}

	/// <summary>
	/// A serializer for dictionaries in general.
	/// </summary>
	public class DravatroSerializerClass<TDictionary, TKey, TValue> : DravatroSerializerBase
		where TDictionary : IDictionary<TKey, TValue>, new()
		where TValue : IDravatroSerializable, new()
	{
		private static ISerializationTypeExtender<TKey> mKeySrzTypeExt = GetReadWriter<TKey>();
	}
}
