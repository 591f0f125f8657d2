/*
 * On Awake, picks one of the first four textures at random for the skinned mesh.
 */
using UnityEngine;

public class PegaseColorRandom : MonoBehaviour {

	public SkinnedMeshRenderer oSkinMesh;
	public Texture[] oPegaseTexture;

	// Use this for initialization
	void Awake () {
		oSkinMesh.material.mainTexture = oPegaseTexture[Random.Range(0,4)];
	}
}
