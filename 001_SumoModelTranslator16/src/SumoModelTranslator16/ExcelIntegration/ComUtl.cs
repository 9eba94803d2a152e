/*
 * Converts late-bound COM collections from the Excel side into plain .NET records, and then into
 * ProcessCodeReader.SumoCode property bags. Every collection is read through reflection: Count
 * first, then Item from 1 to Count, with each element's properties fetched by name and cast to the
 * expected type. Table entries feed ToSumoCode, and settings feed ToModelCatalog or the attribute
 * and handling builders. Any failure while reading a collection resurfaces as an exception whose
 * message is prefixed with "SMT: ".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16.ExcelIntegration
{
	/// <summary>
	/// Marked not COM-visible, so this record type is not exposed to COM clients; it only holds
	/// values read from COM objects.
	/// </summary>
	[ComVisibleAttribute(false)]
	public class ProcessUnitTableEntry
	{
		public string UnitComponent;
		public string UnitName;
		public string Reactive;
		public string Models;
		public string InheritkinPAR;
		public string InheritstoPAR;
		public string InheritequPAR;
	}

	[ComVisibleAttribute(false)]
	public class ConnectionTableEntry
	{
		public string Name;
		public string FromPort;
		public string ToPort;
	}

	[ComVisibleAttribute(false)]
	public class Setting
	{
		public string Name;
		public string Value;
		public string Info;
	}

	[ComVisibleAttribute(false)]
	public class UnitSetting
	{
		public string Name;
		public IList<Setting> Attributes;
		public IList<Setting> Handlings;
	}

	static class ComUtl
	{
		/// <summary>
		/// Keys are setting names, so a duplicate or null name makes ToDictionary throw; model
		/// names must be unique.
		/// </summary>
		internal static Dictionary<string, string> ToModelCatalog(this IEnumerable<Setting> models)
		{
			return models.ToDictionary(m => m.Name, a => a.Value);
		}

		internal static ProcessCodeReader.SumoCode ToSumoCode(this ProcessUnitTableEntry puEntry)
		{
			ProcessCodeReader.SumoCode sumoCode = new ProcessCodeReader.SumoCode();
			// Each field is stored under the reader's column name, e.g. UnitComponent under "Unit
			// component".
			sumoCode.SetProperty("Unit component", puEntry.UnitComponent);
			sumoCode.SetProperty("Unit name", puEntry.UnitName);
			sumoCode.SetProperty("Reactive", puEntry.Reactive);
			sumoCode.SetProperty("InheritkinPAR", puEntry.InheritkinPAR);
			sumoCode.SetProperty("InheritequPAR", puEntry.InheritequPAR);
			sumoCode.SetProperty("InheritstoPAR", puEntry.InheritstoPAR);
			sumoCode.SetProperty("Models", puEntry.Models);
			return sumoCode;
		}

		internal static ProcessCodeReader.SumoCode ToSumoCode(this ConnectionTableEntry connectionEntry)
		{
			ProcessCodeReader.SumoCode sumoCode = new ProcessCodeReader.SumoCode();
			sumoCode.SetProperty("Symbol", connectionEntry.Name);
			sumoCode.SetProperty("From", connectionEntry.FromPort);
			sumoCode.SetProperty("To", connectionEntry.ToPort);
			// The fixed $type labels the bag as an internal connection, while Symbol, From and To
			// come straight from the entry.
			sumoCode.SetProperty("$type", "Internal connection");
			return sumoCode;
		}

		internal static IList<ProcessUnitTableEntry> ConvertProcessUnitTable(this object comObject)
		{
			return ComCollectionToTypedList(comObject, ConvertProcessUnitTableEntry);
		}

		internal static IList<ConnectionTableEntry> ConvertConnectionTable(this object comObject)
		{
			return ComCollectionToTypedList(comObject, ConvertConnectionTableEntry);
		}

		internal static IList<Setting> ConvertModelList(this object comObject)
		{
			return ComCollectionToTypedList(comObject, ConvertSetting);
		}

		/// <summary>
		/// Unlike its siblings, this is not an extension method; Attributes and Handlings are
		/// themselves COM collections and are read with the same 1-based loop.
		/// </summary>
		internal static UnitSetting ConvertUnitSetting(object comObject)
		{
			Type comObjectType = comObject.GetType();
			return new UnitSetting
			{
				 Name = comObjectType.GetProperty<string>("Name", comObject),
				 Attributes = ComCollectionToTypedList(comObjectType.GetProperty<object>("Attributes", comObject), ConvertSetting),
				 Handlings = ComCollectionToTypedList(comObjectType.GetProperty<object>("Handlings", comObject), ConvertSetting)
			};
		}

		internal static Utl.GroupedList<ProcessCodeReader.SumoCode> ConvertToHandlings(this UnitSetting us)
		{
			var handlings = new Utl.GroupedList<ProcessCodeReader.SumoCode>();
			// All handlings go into a single group keyed "Handling", in collection order.
			handlings.AddRange("Handling",
				us.Handlings.Select(h => ToHandling(h)));
			return handlings;
		}

		internal static IList<ProcessCodeReader.SumoCode> ConvertToAttributes(this UnitSetting us)
		{
			return us.Attributes.Select(a => ToAttribute(a)).ToList();
		}

		/// <summary>
		/// Attributes keep only Name and Value and drop Info, whereas ToHandling keeps Info as
		/// $info.
		/// </summary>
		private static ProcessCodeReader.SumoCode ToAttribute(Setting comSetting)
		{
			ProcessCodeReader.SumoCode sumoCode = new ProcessCodeReader.SumoCode();
			sumoCode.SetProperty("Symbol", comSetting.Name);
			sumoCode.SetProperty("Default", comSetting.Value);
			sumoCode.SetProperty("$type", "Attribute");
			return sumoCode;
		}

		private static ProcessCodeReader.SumoCode ToHandling(Setting comSetting)
		{
			ProcessCodeReader.SumoCode sumoCode = new ProcessCodeReader.SumoCode();
			sumoCode.SetProperty("Symbol", comSetting.Name);
			sumoCode.SetProperty("Default", comSetting.Value);
			sumoCode.SetProperty("$type", "Handling");
			sumoCode.SetProperty("$info", comSetting.Info);
			return sumoCode;
		}

		/// <summary>
		/// COM collections are 1-based, so the loop runs from 1 to Count inclusive; e.g. Count 3
		/// requests Item(1), Item(2) and Item(3). An empty collection with Count 0 yields an empty
		/// list. Errors from the calls or from convert are rethrown with "SMT: " before the
		/// message, with the original kept as the inner exception.
		/// </summary>
		private static IList<TResult> ComCollectionToTypedList<TResult>(object comObject, Func<object, TResult> convert)
		{
			List<TResult> typedList = new List<TResult>();

			try
			{
				Type comObjectType = comObject.GetType();
				int count = comObjectType.InvokeMethod<int>("Count", comObject);
				// One argument array is reused for every Item call, and only its index slot
				// changes.
				object[] param = new object[1];
				for (int i = 1; i <= count; ++i)
				{
					param[0] = i;
					object value = comObjectType.InvokeMethod<object>("Item", comObject, param);
					typedList.Add(convert.Invoke(value));
				}
			}
			catch (Exception e)
			{
				throw new Exception("SMT: " + e.Message, e);
			}

			return typedList;
		}

		private static ProcessUnitTableEntry ConvertProcessUnitTableEntry(object comObject)
		{
			Type comObjectType = comObject.GetType();
			return new ProcessUnitTableEntry
			{
				UnitComponent = comObjectType.GetProperty<string>("UnitComponent", comObject),
				UnitName = comObjectType.GetProperty<string>("UnitName", comObject),
				Models = comObjectType.GetProperty<string>("Models", comObject),
				Reactive = comObjectType.GetProperty<string>("Reactive", comObject),
				InheritkinPAR = comObjectType.GetProperty<string>("InheritkinPAR", comObject),
				InheritstoPAR = comObjectType.GetProperty<string>("InheritstoPAR", comObject),
				InheritequPAR = comObjectType.GetProperty<string>("InheritequPAR", comObject)
			};
		}

		private static ConnectionTableEntry ConvertConnectionTableEntry(object comObject)
		{
			Type comObjectType = comObject.GetType();
			return new ConnectionTableEntry
			{
				Name = comObjectType.GetProperty<string>("Name", comObject),
				FromPort = comObjectType.GetProperty<string>("FromPort", comObject),
				ToPort = comObjectType.GetProperty<string>("ToPort", comObject)
			};
		}

		private static Setting ConvertSetting(object comObject)
		{
			Type comObjectType = comObject.GetType();
			return new Setting
			{
				 Name = comObjectType.GetProperty<string>("Name", comObject),
				 Value = comObjectType.GetProperty<string>("Value", comObject),
				 Info = comObjectType.GetProperty<string>("Info", comObject)
			};
		}

		private static T GetProperty<T>(this Type comObjectType, string memberName, object comObject)
		{
			// The cast is a plain unbox or reference cast, so a COM value of another type throws
			// InvalidCastException; a null value casts to a null string.
			return (T)comObjectType.InvokeMember(memberName, BindingFlags.GetProperty, null, comObject, null);
		}

		private static T InvokeMethod<T>(this Type comObjectType, string methodName, object comObject)
		{
			// This overload serves parameterless members such as Count, which must come back as a
			// boxed int for the cast in the other overload.
			return InvokeMethod<T>(comObjectType, methodName, comObject, null);
		}

		private static T InvokeMethod<T>(this Type comObjectType, string methodName, object comObject, object[] arguments)
		{
			return (T)comObjectType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, comObject, arguments);
		}

	}
}
