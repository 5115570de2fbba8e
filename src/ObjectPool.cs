using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps recycled copies of prefabs inactive for reuse instead of destroying them.
/// </summary>
public static class ObjectPool {

	// inactive copies per prefab, and the prefab of each copy in use
	private static Dictionary<Component, List<Component>> pooled = new Dictionary<Component, List<Component>>();
	private static Dictionary<Component, Component> spawned = new Dictionary<Component, Component>();

	public static void CreatePool<T>(T prefab) where T : Component {
		if (!pooled.ContainsKey(prefab))
			pooled[prefab] = new List<Component>();
	}

	public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component {
		CreatePool(prefab);
		List<Component> list = pooled[prefab];
		T obj;
		if (list.Count > 0) {
			obj = (T)list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.gameObject.SetActive(true);
		} else {
			obj = Object.Instantiate(prefab, position, rotation);
		}
		spawned[obj] = prefab;
		return obj;
	}

	// an object from no pool is destroyed
	public static void Recycle<T>(T obj) where T : Component {
		Component prefab;
		if (spawned.TryGetValue(obj, out prefab)) {
			spawned.Remove(obj);
			pooled[prefab].Add(obj);
			obj.gameObject.SetActive(false);
		} else {
			Object.Destroy(obj.gameObject);
		}
	}

	public static int Count<T>(T prefab) where T : Component {
		List<Component> list;
		return pooled.TryGetValue(prefab, out list) ? list.Count : 0;
	}
}
