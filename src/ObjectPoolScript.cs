using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Creates its objects once, inactive, after their scripts' Awake has run, and hands them out and
/// takes them back.
/// </summary>
public class ObjectPoolScript : MonoBehaviour {

	public GameObject prefab;
	public int size = 10;

	private List<GameObject> objects = new List<GameObject>();

	private void Awake() {
		for (int i = 0; i < size; i++) {
			CreateObject();
		}
	}

	private GameObject CreateObject() {
		GameObject item = Instantiate(prefab);
		item.SetActive(false);
		item.transform.SetParent(transform);
		objects.Add(item);
		return item;
	}

	///Activates and returns a free object; null when none is free, unless the pool may grow
	public GameObject GetFreeObject(bool grow) {
		foreach (GameObject item in objects) {
			if (!item.activeSelf) {
				item.SetActive(true);
				return item;
			}
		}
		if (grow) {
			GameObject item = CreateObject();
			item.SetActive(true);
			return item;
		}
		return null;
	}

	public void ReleaseObject(GameObject item) {
		item.SetActive(false);
	}

	public void ReleaseAllObjects() {
		objects.ForEach(ReleaseObject);
	}

	///A new list, so callers can release while walking it
	public List<GameObject> GetAllActiveObjectsList() {
		return objects.FindAll(item => item.activeSelf);
	}

	public GameObject[] GetAllObjects() {
		return objects.ToArray();
	}
}
