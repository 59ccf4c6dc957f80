/*
 * Turns loosely typed scene resource values into engine values and writes them into component
 * properties. Two tables are built once during static initialisation, both indexed by the id
 * Type2Int.Default gives each type. One holds a converter per type that takes the raw value and a
 * starting value; the other holds SetObject<T> for the same types. SetObject picks the setter by
 * the property's type id, and SetObject<T> converts starting from the property's default.
 * Convert<T> returns the raw value directly when its runtime type already is T; otherwise it runs
 * the registered converter, and dictionary converters overwrite only the keys present.
 */
using System;
using System.Collections.Generic;
using Pulse.Renderers;
using Pulse.Components;
using Pulse.Graphics;
using Pulse.Resource.SceneJson;
using Pulse.Graphics.States;

namespace Pulse.Scene.Builders
{
	public static class ResourceConverter
	{
		/// <summary>
		/// Converter table: the index is a Type2Int id and the entry is a Func&lt;object, T, T&gt;
		/// for that T, stored as MulticastDelegate so converters of different types share one
		/// array.
		/// </summary>
		private static readonly MulticastDelegate[] ConvertersArray = GetConvertersArray();
		/// <summary>
		/// Setter table, indexed the same way as the converter table; each entry is
		/// SetObject&lt;T&gt; for the matching T.
		/// </summary>
		private static readonly Action<IReflectComponent, IPropertyHolder, object>[] SettersArray = GetSettersArray();


		/// <summary>
		/// The array length is LastFreeId read at this moment, so every id looked up here must be
		/// smaller than it; ids of types not listed, and listed ids with no converter, stay null.
		/// </summary>
		private static MulticastDelegate[] GetConvertersArray()
		{
			int typeBoolId = Type2Int.Default.GetId<bool>();
			int typeFloatId = Type2Int.Default.GetId<float>();
			int typeStringId = Type2Int.Default.GetId<string>();
			int typeIntId = Type2Int.Default.GetId<int>();
			int typeColorId = Type2Int.Default.GetId<Color>();
			int typeColorFId = Type2Int.Default.GetId<ColorF>();
			int typeSizeId = Type2Int.Default.GetId<Size>();
			int typeRectId = Type2Int.Default.GetId<Rectangle>();
			int typeRectFId = Type2Int.Default.GetId<RectangleF>();
			int typeVector2DId = Type2Int.Default.GetId<Vector2D>();
			int typeHAId = Type2Int.Default.GetId<HAlignment>();
			int typeVAId = Type2Int.Default.GetId<VAlignment>();
			int typeSMId = Type2Int.Default.GetId<StretchMode>();
			int typeSDId = Type2Int.Default.GetId<StretchDirection>();
			int typeBMId = Type2Int.Default.GetId<BlurMode>();
			int typeBDId = Type2Int.Default.GetId<BlendDescription>();
			int typeSTId = Type2Int.Default.GetId<StencilDescription>();
			int typeSPId = Type2Int.Default.GetId<SamplerDescription>();
			int typePPId = Type2Int.Default.GetId<ProjectionDescription>();
			int typeMeshDataContainerId = Type2Int.Default.GetId<MeshFrame>();
			
			var d = new MulticastDelegate[Type2Int.Default.LastFreeId];
			d[typeBoolId] = (Func<object, bool, bool>)BoolConvert;
			d[typeFloatId] = (Func<object, float, float>)FloatConvert;
			// string and int have no converter: Convert<T> returns a value already of that type as
			// is, and anything else yields the starting value unchanged, e.g. Convert<int>(3)
			// gives 3 but a boxed 3m gives 0.
			d[typeStringId] = null;
			d[typeIntId] = null;
			d[typeColorId] = (Func<object, Color, Color>)ColorConvert;
			d[typeColorFId] = (Func<object, ColorF, ColorF>)ColorFConvert;
			d[typeSizeId] = (Func<object, Size, Size>)SizeConvert;
			d[typeRectId] = (Func<object, Rectangle, Rectangle>)RectangleConvert;
			d[typeRectFId] = (Func<object, RectangleF, RectangleF>)RectangleFConvert;
			d[typeVector2DId] = (Func<object, Vector2D, Vector2D>)Vector2DConvert;
			d[typeHAId] = (Func<object, HAlignment, HAlignment>)EnumConvert<HAlignment>;
			d[typeVAId] = (Func<object, VAlignment, VAlignment>)EnumConvert<VAlignment>;
			d[typeSMId] = (Func<object, StretchMode, StretchMode>)EnumConvert<StretchMode>;
			d[typeSDId] = (Func<object, StretchDirection, StretchDirection>)EnumConvert<StretchDirection>;
			d[typeBMId] = (Func<object, BlurMode, BlurMode>)EnumConvert<BlurMode>;
			d[typeBDId] = (Func<object, BlendDescription, BlendDescription>)BlendDescriptionConvert;
			d[typeSTId] = (Func<object, StencilDescription, StencilDescription>)StencilDescriptionConvert;
			d[typeSPId] = (Func<object, SamplerDescription, SamplerDescription>)SamplerDescriptionConvert;
			d[typePPId] = (Func<object, ProjectionDescription, ProjectionDescription>)ProjectionDescriptionConvert;
			d[typeMeshDataContainerId] = (Func<object, MeshFrame, MeshFrame>)MeshFrameConvert;
			return d;
		}
		
		/// <summary>
		/// Uses the same id layout as the converter table, but every listed type, string and int
		/// included, gets a setter, since assigning needs no converter.
		/// </summary>
		private static Action<IReflectComponent, IPropertyHolder, object>[] GetSettersArray()
		{
			int typeBoolId = Type2Int.Default.GetId<bool>();
			int typeFloatId = Type2Int.Default.GetId<float>();
			int typeStringId = Type2Int.Default.GetId<string>();
			int typeIntId = Type2Int.Default.GetId<int>();
			int typeColorId = Type2Int.Default.GetId<Color>();
			int typeColorFId = Type2Int.Default.GetId<ColorF>();
			int typeSizeId = Type2Int.Default.GetId<Size>();
			int typeRectId = Type2Int.Default.GetId<Rectangle>();
			int typeRectFId = Type2Int.Default.GetId<RectangleF>();
			int typeVector2DId = Type2Int.Default.GetId<Vector2D>();
			int typeHAId = Type2Int.Default.GetId<HAlignment>();
			int typeVAId = Type2Int.Default.GetId<VAlignment>();
			int typeSMId = Type2Int.Default.GetId<StretchMode>();
			int typeSDId = Type2Int.Default.GetId<StretchDirection>();
			int typeBMId = Type2Int.Default.GetId<BlurMode>();
			int typeBDId = Type2Int.Default.GetId<BlendDescription>();
			int typeSTId = Type2Int.Default.GetId<StencilDescription>();
			int typeSPId = Type2Int.Default.GetId<SamplerDescription>();
			int typePPId = Type2Int.Default.GetId<ProjectionDescription>();
			int typeMeshDataContainerId = Type2Int.Default.GetId<MeshFrame>();
			
			
			
			var d = new Action<IReflectComponent, IPropertyHolder, object>[Type2Int.Default.LastFreeId];
			d[typeBoolId] = SetObject<bool>;
			d[typeFloatId] = SetObject<float>;
			d[typeStringId] = SetObject<string>;
			d[typeIntId] = SetObject<int>;
			d[typeColorId] = SetObject<Color>;
			d[typeColorFId] = SetObject<ColorF>;
			d[typeSizeId] = SetObject<Size>;
			d[typeRectId] = SetObject<Rectangle>;
			d[typeRectFId] = SetObject<RectangleF>;
			d[typeVector2DId] = SetObject<Vector2D>;
			d[typeHAId] = SetObject<HAlignment>;
			d[typeVAId] = SetObject<VAlignment>;
			d[typeSMId] = SetObject<StretchMode>;
			d[typeSDId] = SetObject<StretchDirection>;
			d[typeBMId] = SetObject<BlurMode>;
			d[typeBDId] = SetObject<BlendDescription>;
			d[typeSTId] = SetObject<StencilDescription>;
			d[typeSPId] = SetObject<SamplerDescription>;
			d[typePPId] = SetObject<ProjectionDescription>;
			d[typeMeshDataContainerId] = SetObject<MeshFrame>;
			return d;
		}		

	
		
		
		
		/// <summary>
		/// Untyped entry point that picks SetObject&lt;T&gt; by the property's TypeId; a null entry
		/// means the value is dropped without an error.
		/// </summary>
		public static void SetObject(IReflectComponent instance, IPropertyHolder property, object value)
		{
			var setter = SettersArray[property.PropertyType.TypeId];
			if (setter != null)
				setter(instance, property, value);
		}
		
		public static void SetObject<T>(IReflectComponent instance, IPropertyHolder property, object value)
		{
		    // The holder must really be IPropertyHolder<T> for the T whose id it reports,
		    // otherwise this cast throws InvalidCastException.
		    var expProp=(IPropertyHolder<T>)property;
		    // The property's default is the starting value, so a partial dictionary overrides only
		    // what it names: a default Vector2D of (1,2) plus {"x":5} sets (5,2).
		    var retVal= Convert<T>(expProp.PropertyType, value, expProp.DefaultValue);
		    expProp.Set(instance, retVal);		
		}
	
		
		public static T Convert<T>(object obj)
		{
			// Null maps to default(T), not to any property default.
			return (obj!=null)?Convert<T>(obj,default(T)):default(T);
		}
		
		public static T Convert<T>(object fromObj, T inObj)
		{
			// Builds a PropertyType for T on the spot, so callers without a property holder reach
			// the same table lookup.
			return Convert(new PropertyType(typeof(T), Type2Int.Default.GetId<T>()), fromObj, inObj);
		}
		
		public static T Convert<T>(PropertyType propertyType, object fromObj, T inObj)
		{
			// A missing value keeps the starting value.
			if (fromObj == null)
				return inObj;

			// Only an exact runtime type match skips the table; a subclass or a boxed value of
			// another numeric type goes on to the converter.
			if (fromObj.GetType() == typeof(T))
				return (T)fromObj;

			var convertDelegate = ConvertersArray[propertyType.TypeId];
			if (convertDelegate != null)
			{
				// This cast holds because each entry was registered with the signature for its own
				// type; a PropertyType whose TypeId disagrees with T makes it throw.
				var ttx = (Func<object, T, T>)convertDelegate;
				
				inObj = ttx(fromObj, inObj);
			}

			return inObj;
		}
		
		/// <summary>
		/// Expects the member name as a string; Enum.Parse here is case-sensitive and also accepts
		/// numeric strings. The starting value is ignored.
		/// </summary>
		private static T EnumConvert<T>(object fromObj, T inObj)
		{
			return (T)Enum.Parse(typeof(T),(string)fromObj);
		}
		/// <summary>
		/// Strings go through bool.Parse, so "true" or "false" are expected; any other value, such
		/// as a number, goes through System.Convert.ToBoolean, where nonzero means true. The
		/// starting value is unused.
		/// </summary>
		private static bool BoolConvert(object fromObj, bool inObj)
		{
			var str=fromObj as string;
			return	(str!=null)? bool.Parse(str):System.Convert.ToBoolean(fromObj);				
		}
		/// <summary>
		/// Numbers arrive boxed as decimal or int: 1.5m gives 1.5f and 3 gives 3f. The starting
		/// value is unused.
		/// </summary>
		private static float FloatConvert(object fromObj, float inObj)
		{
			return (fromObj is decimal)? (float)(decimal)fromObj: (int)fromObj;
		}
		/// <summary>
		/// Reads "x" and "y"; a missing or null key leaves that component of the starting value,
		/// and input that is not a dictionary returns it untouched.
		/// </summary>
		private static Vector2D Vector2DConvert(object fromObj, Vector2D inObj)
		{
			var dict=fromObj as Dictionary<string,object>;
			if(dict!=null)
			{
				object obj;
				dict.TryGetValue("x", out obj);
				if(obj!=null)
					inObj.X=(obj is decimal)? (float)(decimal)obj: (int)obj;
				dict.TryGetValue("y", out obj);
				if(obj!=null)
					inObj.Y=(obj is decimal)? (float)(decimal)obj: (int)obj;
			}			
			return inObj;
		}
		

		/// <summary>
		/// "from" and "to" are whole frame numbers, while "amount" may be decimal or int.
		/// </summary>
		private static MeshFrame MeshFrameConvert(object fromObj, MeshFrame inObj)
		{
			var dict=fromObj as Dictionary<string,object>;
			if(dict!=null)
			{
				object obj;
				dict.TryGetValue("from", out obj);
				if(obj!=null)
					inObj.FromFrame=(int)obj;
				dict.TryGetValue("to", out obj);
				if(obj!=null)
					inObj.ToFrame=(int)obj;
				dict.TryGetValue("amount", out obj);
				if(obj!=null)
					inObj.Amount=(obj is decimal)? (float)(decimal)obj: (int)obj;
			}			
			return inObj;
		}
		
		/// <summary>
		/// Channels "r", "g", "b" and "a" are unboxed as int and then narrowed to byte, so values
		/// are expected in 0–255; absent channels keep the starting colour.
		/// </summary>
		private static Color ColorConvert(object fromObj, Color inObj)
		{
			var dict=fromObj as Dictionary<string,object>;
			if(dict!=null)
			{
				object obj;
				dict.TryGetValue("r", out obj);
				if(obj!=null)
					inObj.R=(byte)(int)obj;
				dict.TryGetValue("g", out obj);
				if(obj!=null)
					inObj.G=(byte)(int)obj;
				dict.TryGetValue("b", out obj);
				if(obj!=null)
					inObj.B=(byte)(int)obj;
				dict.TryGetValue("a", out obj);
				if(obj!=null)
					inObj.A=(byte)(int)obj;
			}
			return inObj;
		}

		/// <summary>
		/// Uses the same keys as ColorConvert, but each channel is a float taken from a decimal or
		/// an int, and no clamping is applied here.
		/// </summary>
		private static ColorF ColorFConvert(object fromObj, ColorF inObj)
		{
			var dict=fromObj as Dictionary<string,object>;
			if(dict!=null)
			{
				object obj;
				dict.TryGetValue("r", out obj);
				if(obj!=null)
					inObj.R=(obj is decimal)? (float)(decimal)obj: (int)obj;
				dict.TryGetValue("g", out obj);
				if(obj!=null)
					inObj.G=(obj is decimal)? (float)(decimal)obj: (int)obj;
				dict.TryGetValue("b", out obj);
				if(obj!=null)
					inObj.B=(obj is decimal)? (float)(decimal)obj: (int)obj;
				dict.TryGetValue("a", out obj);
				if(obj!=null)
					inObj.A=(obj is decimal)? (float)(decimal)obj: (int)obj;
			}
			return inObj;
		}
		
		/// <summary>
		/// Keys "w" and "h", both read as ints.
		/// </summary>
		private static Size SizeConvert(object fromObj, Size inObj)
		{
			var dict=fromObj as Dictionary<string,object>;
			if(dict!=null)
			{
				object obj;
				dict.TryGetValue("w", out obj);
				if(obj!=null)
					inObj.Width=(int)obj;
				dict.TryGetValue("h", out obj);
				if(obj!=null)
					inObj.Height=(int)obj;
			}
			return inObj;
		}
		
		/// <summary>
		/// Keys "x", "y", "w" and "h" are all ints, e.g. {"w":10} applied to a rectangle (1,2,3,4)
		/// gives (1,2,10,4).
		/// </summary>
		private static Rectangle RectangleConvert(object fromObj, Rectangle inObj)
		{
			var dict=fromObj as Dictionary<string,object>;
			if(dict!=null)
			{
				object obj;
				dict.TryGetValue("x", out obj);
				if(obj!=null)
					inObj.X=(int)obj;
				dict.TryGetValue("y", out obj);
				if(obj!=null)
					inObj.Y=(int)obj;
				dict.TryGetValue("w", out obj);
				if(obj!=null)
					inObj.Width=(int)obj;
				dict.TryGetValue("h", out obj);
				if(obj!=null)
					inObj.Height=(int)obj;
			}
			return inObj;
		}

		/// <summary>
		/// Float variant of RectangleConvert with the same keys; each value may be decimal or int.
		/// </summary>
		private static RectangleF RectangleFConvert(object fromObj, RectangleF inObj)
		{
			var dict=fromObj as Dictionary<string,object>;
			if(dict!=null)
			{
				object obj;
				dict.TryGetValue("x", out obj);
				if(obj!=null)
					inObj.X=(obj is decimal)? (float)(decimal)obj: (int)obj;
				dict.TryGetValue("y", out obj);
				if(obj!=null)
					inObj.Y=(obj is decimal)? (float)(decimal)obj: (int)obj;
				dict.TryGetValue("w", out obj);
				if(obj!=null)
					inObj.Width=(obj is decimal)? (float)(decimal)obj: (int)obj;
				dict.TryGetValue("h", out obj);
				if(obj!=null)
					inObj.Height=(obj is decimal)? (float)(decimal)obj: (int)obj;
			}
			return inObj;
		}
		
		/// <summary>
		/// Expects an already parsed ProjectionDescriptionResource rather than a dictionary; it
		/// copies the mode and rebuilds the parallel projection rectangle from its four fields.
		/// </summary>
		private static ProjectionDescription ProjectionDescriptionConvert(object fromObj, ProjectionDescription inObj)
		{
			var resource=fromObj as ProjectionDescriptionResource;
			if(resource!=null)
			{

				inObj.Mode = resource.Mode;
				inObj.ParallelProjection = new RectangleF(resource.ParallelProjection.X,resource.ParallelProjection.Y,resource.ParallelProjection.Width, resource.ParallelProjection.Height);
				
			}
			
			
			return inObj;
		}
		
		/// <summary>
		/// Only a BlendDescriptionResource is read; any other input returns the starting
		/// description unchanged.
		/// </summary>
		private static BlendDescription BlendDescriptionConvert(object fromObj, BlendDescription inObj)
		{
			var resource=fromObj as BlendDescriptionResource;
			if(resource!=null)
			{
				inObj.Enable = resource.Enable;
				inObj.BlendFunction = resource.BlendFunction;
				inObj.SourceBlendFactor = resource.SourceBlendFactor;
				inObj.DestinationBlendFactor = resource.DestinationBlendFactor;
				inObj.ColorWriteMask = resource.ColorWriteMask;

				if(resource.SeparateAlpha)
				{
					inObj.BlendAlphaFunction = resource.BlendAlphaFunction;
					inObj.SourceAlphaBlendFactor = resource.SourceAlphaBlendFactor;
					inObj.DestinationAlphaBlendFactor = resource.DestinationAlphaBlendFactor;
				}
				else
				{
					// Without SeparateAlpha, the alpha blend repeats the colour function and
					// factors, so one source factor drives both the colour and alpha sources.
					inObj.BlendAlphaFunction = resource.BlendFunction;
					inObj.SourceAlphaBlendFactor = resource.SourceBlendFactor;
					inObj.DestinationAlphaBlendFactor = resource.DestinationBlendFactor;
				}
			}
			return inObj;
		}
		
		/// <summary>
		/// Copies every stencil field one to one from the resource; any other input leaves the
		/// starting description as it is.
		/// </summary>
		private static StencilDescription StencilDescriptionConvert(object fromObj, StencilDescription inObj)
		{
			var resource=fromObj as StencilDescriptionResource;
			if(resource!=null)
			{
				inObj.Enable = resource.Enable;
				inObj.ReferenceValue = resource.ReferenceValue;

				inObj.Function = resource.Function;
				inObj.Fail = resource.Fail;
				inObj.Mask = resource.Mask;
				inObj.WriteMask = resource.WriteMask;
				inObj.ZFail = resource.ZFail;
				inObj.ZPass = resource.ZPass;
				
			}
			return inObj;
		}

		/// <summary>
		/// Copies the filters and the U and V address modes; the other fields of the starting
		/// sampler remain.
		/// </summary>
		private static SamplerDescription SamplerDescriptionConvert(object fromObj, SamplerDescription inObj)
		{
			var resource=fromObj as SamplerDescriptionResource;
			if(resource!=null)
			{
				inObj.MinFilter = resource.MinFilter;
				inObj.MagFilter = resource.MagFilter;
				inObj.AddressModeU = resource.AddressModeU;
				inObj.AddressModeV = resource.AddressModeV;
			}	
			return inObj;
		}
	}
}
