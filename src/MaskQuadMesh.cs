/*
 * Builds a roughly unit-sized quad mesh centred on the origin when the component starts, gives it
 * to the MeshFilter, and switches the renderer's shared material to a mask shader.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MaskQuadMesh : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		Mesh msh = new Mesh();
		msh.name = "MaskQuadMesh";
		
		msh.vertices = new Vector3[]{ 
			new Vector3(-0.5f, -0.5f),
			new Vector3( 0.5f,  0.5f),
			new Vector3( 0.5f, -0.51f),	// mesh filterで貼ると横が１ドット足りないので補正値つけてる
			new Vector3(-0.5f,  0.5f)
		};	
		
		msh.uv = new Vector2[]{ 
			new Vector2( 0, 0 ),
			new Vector2( 1, 1 ),
			new Vector2( 1, 0 ),
			new Vector2( 0, 1 ), 
		};
		
		// Both triangles share the diagonal from vertex 0 to vertex 1, together covering the quad.
		msh.triangles = new int[] { 
			0, 1, 2,
			1, 0, 3 };
		
		MeshFilter mf = GetComponent<MeshFilter>();
		mf.sharedMesh = msh;

		MeshRenderer mr = GetComponent<MeshRenderer> ();
		mr.sharedMaterial.shader = Shader.Find ("00:Caltenex/TBMask");
	}
}
