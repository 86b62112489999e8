/*
 * Lets JsonUtility handle top-level arrays by wrapping them in an object with one Items field,
 * which it requires because it serializes objects only. For example, ToJson(new[] {1, 2}) gives
 * {"Items":[1,2]}, and FromJson reads that same shape back.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	public static class JsonHelper {
		public static T[] FromJson<T>(string json) {
			Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
			return wrapper.Items;
		}

		public static string ToJson<T>(T[] array, bool prettyPrint = false) {
			Wrapper<T> wrapper = new Wrapper<T> {
				Items = array
			};
			return UnityEngine.JsonUtility.ToJson(wrapper, prettyPrint);
		}

		[Serializable]
		private class Wrapper<T> {
			public T[] Items;
		}
	}
}
