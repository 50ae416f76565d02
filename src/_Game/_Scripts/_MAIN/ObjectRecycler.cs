using UnityEngine;
using System.Collections.Generic;

// The pool every stage, obstacle, coin, power-up, decoration, door and demon manager builds on.
public class ObjectRecycler
{
	GameObject _prefab;
	List<GameObject> _free = new List<GameObject>();

	public ObjectRecycler(GameObject prefab, int count)
	{
		_prefab = prefab;
		for(int i = 0; i < count; i++)
			_free.Add(MakeOne());
	}

	GameObject MakeOne()
	{
		GameObject go = Object.Instantiate(_prefab) as GameObject;
		go.SetActiveRecursively(false);
		return go;
	}

	// An inactive clone, activated with its children; the pool grows when every clone is out.
	public GameObject NEXT_FREE
	{
		get
		{
			GameObject go;
			if(_free.Count > 0)
			{
				go = _free[0];
				_free.RemoveAt(0);
			}
			else
				go = MakeOne();
			go.SetActiveRecursively(true);
			return go;
		}
	}

	public void freeObject(GameObject go)
	{
		go.SetActiveRecursively(false);
		if(!_free.Contains(go))
			_free.Add(go);
	}
}
