/*
 * Extension methods that read, write and remove entries of string-keyed dictionaries, turning a
 * null dictionary into a default result or a no-op instead of an exception.
 */
using System;

namespace Utilities.Extensions {
	public static class DictionaryExtension {
		/// <summary>
		/// 获取字典值
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="dic"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public static T GetValue<T>(this System.Collections.Generic.Dictionary<string, object> dic, string key) {
			// A null dictionary or a key failing IsNullOrEmpty yields default(T); a found value
			// goes through Convert.ChangeType, so a stored int 5 read as string gives "5" and a
			// stored "12" read as int gives 12.
			if(dic == null || key.IsNullOrEmpty())
				return default(T);
			if(dic.ContainsKey(key))
				return (T)System.Convert.ChangeType(dic[key], typeof(T));
			else
				return default(T);
		}
		public static TReturnType GetValue<TValueType, TReturnType>(this System.Collections.Generic.Dictionary<string, TValueType> dic, string key) {
			if(dic == null || key.IsNullOrEmpty())
				return default(TReturnType);
			if(dic.ContainsKey(key)) {
				var value = dic[key];
				if((object)value != null) value.GetType();
				// No conversion happens here: the value is returned only when it already is a
				// TReturnType, so an int read as long gives 0, and a null value also gives
				// default.
				if((object)value is TReturnType)
					return (TReturnType)(object)value;
				return default(TReturnType);
			} else
				return default(TReturnType);
		}
		public static TReturnType GetValue<TValueType, TReturnType>(this System.Collections.Generic.Dictionary<string, TValueType> dic, string key, TReturnType defaultValue) {
			if(dic == null)
				return defaultValue;
			// Unlike the two-argument overloads, the key is not screened; defaultValue comes back
			// only for a null dictionary or a missing key, and a present value goes through
			// Convert.ChangeType.
			if(dic.ContainsKey(key))
				return (TReturnType)System.Convert.ChangeType(dic[key], typeof(TReturnType));
			else
				return defaultValue;

		}

		public static void AddValue<TValueType>(this System.Collections.Generic.Dictionary<string, TValueType> dic, string key, object data) {
			if(dic == null)
				return;
			// An existing key is overwritten rather than rejected, so repeated calls keep the last
			// data; data must cast directly to TValueType or the cast throws.
			if(dic.ContainsKey(key))
				dic[key] = (TValueType)data;
			else
				dic.Add(key, (TValueType)data);
		}


		public static void AddValue<TValueType>(this System.Collections.Generic.Dictionary<string, TValueType> dic, System.Collections.Generic.Dictionary<string, TValueType> value) {
			if(dic == null || value == null)
				return;
			// Merges entry by entry through the single-key overload, so keys already present in
			// dic take the values from value.
			foreach(var item in value) {
				AddValue(dic, item.Key, item.Value);
			}

		}

		public static void RemoveKey<TValueType>(this System.Collections.Generic.Dictionary<string, TValueType> dic, string key) {
			if(dic == null)
				return;
			// A missing key is ignored.
			if(dic.ContainsKey(key))
				dic.Remove(key);
		}
	}
}
