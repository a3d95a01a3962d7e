using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace LPRCommon.Networking
{
	/// <summary>
	/// Binds only the types that the suite's binary network messages carry: the suite's own types,
	/// primitives, enums, strings, dates, the drawing types a frame or polygon holds, and arrays,
	/// lists and nullables of these. Any other type in the stream throws a SerializationException.
	/// </summary>
	public sealed class NetworkTypeBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Unexpected type in network stream: " + typeName);
			}
			return type;
		}

		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				return IsAllowed(type.GetElementType());
			}
			if (type.IsGenericType)
			{
				Type def = type.GetGenericTypeDefinition();
				if (def != typeof(List<>) && def != typeof(Nullable<>))
				{
					return false;
				}
				foreach (Type arg in type.GetGenericArguments())
				{
					if (!IsAllowed(arg))
					{
						return false;
					}
				}
				return true;
			}
			return type.Assembly == typeof(NetworkTypeBinder).Assembly || type.IsPrimitive || type.IsEnum
				|| type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
				|| type == typeof(TimeSpan) || type == typeof(Guid)
				|| type == typeof(PointF) || type == typeof(RectangleF) || type == typeof(Color) || type == typeof(Bitmap);
		}
	}
}
