// Stand-in for the Boo runtime (Boo.Lang.Runtime.dll), not the original: only the equality helper
// that compiled UnityScript calls, with Boo's meaning of `==` on untyped values.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>
		/// Boo's `==` on two untyped values: the same reference, or equal by Equals; numbers of
		/// different types compare by value (1 == 1.0). null equals null, and a UnityEngine.Object
		/// that has been destroyed equals null, as the engine's own == says.
		/// </summary>
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (ReferenceEquals(lhs, rhs))
			{
				return true;
			}
			if ((lhs == null || lhs is UnityEngine.Object) && (rhs == null || rhs is UnityEngine.Object))
			{
				// Both are engine objects or null: the engine's operator knows destroyed objects.
				return (UnityEngine.Object)lhs == (UnityEngine.Object)rhs;
			}
			if (lhs == null || rhs == null)
			{
				return false;
			}
			if (IsNumber(lhs) && IsNumber(rhs))
			{
				if (IsInteger(lhs) && IsInteger(rhs))
				{
					return Convert.ToDecimal(lhs) == Convert.ToDecimal(rhs);
				}
				return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
			}
			return lhs.Equals(rhs);
		}

		static bool IsInteger(object value)
		{
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return true;
				default:
					return false;
			}
		}

		static bool IsNumber(object value)
		{
			if (value is Enum)
			{
				return false;
			}
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				default:
					return IsInteger(value);
			}
		}
	}
}
