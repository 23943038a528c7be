// Stand-in for NGUI: the widgets that the game's scripts use, shown as text on standard output.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	string label = string.Empty;
	Color tint = Color.white;
	public string text
	{
		get { return label; }
		set { if (value != label) Debug.Log("[" + name + "] " + value); label = value; }
	}
	public Color color
	{
		get { return tint; }
		set { if (!value.Equals(tint)) Debug.Log("[" + name + "] color " + value); tint = value; }
	}
}

public class UITextList : MonoBehaviour
{
	readonly List<string> lines = new List<string>();
	public void Add(string text) { lines.Add(text); Debug.Log("[" + name + "] " + text); }
	public void Clear() { lines.Clear(); Debug.Log("[" + name + "] (cleared)"); }
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 50;
	// Lays the children out in order, one under another, and shows them.
	public void Reposition()
	{
		List<Transform> items = transform.children.Where(t => t.gameObject.activeSelf).ToList();
		for (int i = 0; i < items.Count; i++) items[i].localPosition = new Vector3(0, -cellHeight * i, 0);
		Debug.Log("[" + name + "] " + string.Join(" | ", items.Select(t => t.name)));
	}
}

public class UITable : UIGrid { }

public class UITexture : MonoBehaviour
{
	Texture texture;
	public Texture mainTexture
	{
		get { return texture; }
		set { texture = value; Debug.Log("[" + name + "] texture " + value); }
	}
}

public class UISlicedSprite : MonoBehaviour { public Color color = Color.white; }

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	// A click sends functionName, with the button, to the target.
	void OnClick() { (target ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver); }
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = (GameObject)Object.Instantiate(prefab);
		child.transform.parent = parent.transform;
		child.layer = parent.layer;
		return child;
	}
	// Takes obj out of its parent at once and destroys it.
	public static void Destroy(Object obj)
	{
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}
}
