using System.Collections.Generic;
using UnityEngine;

public static class PrimitiveHelper
{

	/// <summary>
	/// Cache of one mesh per primitive type, shared by every object built here.
	/// </summary>
	static Dictionary<PrimitiveType, Mesh> primitiveMeshes =
				new Dictionary<PrimitiveType, Mesh>();

	/// <summary>
	/// 원래는 Primitive는 mesh와 materail을 가지기 때문에 존재하는 경우 Rendering해야한다.
	/// 존재하지 않는 경우 MeshFilter와 Renderer를 같이 생성 해준다.
	/// 상기와 같은 조건은 충돌처리를 할 수 없게 만든다.
	/// CreatePrimitive(withCollider)에 따라 외부에서 보여질 Primitive는 withCollider,
	/// 보이지는 않지만 형체가 있는 Primitive는 , withCollider=false 를 주면 동시에 만들 수 있도록
	/// </summary>
	public static GameObject CreatePrimitive(
	PrimitiveType type, bool withCollider)
	{
		// Without a collider, the object is built from a cached mesh instead.
		if (withCollider) return GameObject.CreatePrimitive(type);

		GameObject primitive = new GameObject(type.ToString());

		MeshFilter meshFilter = primitive.AddComponent<MeshFilter>();
		meshFilter.sharedMesh = GetPrimitiveMesh(type);
		primitive.AddComponent<MeshRenderer>();

		return primitive;
	}

	public static Mesh GetPrimitiveMesh(PrimitiveType type)
	{
		if (!primitiveMeshes.ContainsKey(type)) CreatePrimitiveMesh(type);

		return primitiveMeshes[type];
	}

	private static Mesh CreatePrimitiveMesh(PrimitiveType type)
	{
		// The mesh is borrowed from a temporary primitive; Destroy runs at frame end, and the
		// shared mesh asset is kept in the cache.
		GameObject gameObject = GameObject.CreatePrimitive(type);
		Mesh registeredMesh = gameObject.GetComponent<MeshFilter>().sharedMesh;
		Object.Destroy(gameObject);
		primitiveMeshes[type] = registeredMesh;

		return registeredMesh;
	}
}
