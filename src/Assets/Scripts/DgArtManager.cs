using UnityEngine;

public enum MaterialType { Live };

public class DgArtManager {

	public static Material GetSceneMaterial(Texture2D texture, int sceneIndex, string liveEffect, MaterialType type) {
		Material material = new Material(Shader.Find("Unlit/Texture"));
		material.mainTexture = texture;

		if (type == MaterialType.Live) {
			// the live effect's art is not here: an empty particle system named after it
			GameObject root = new GameObject("LiveDG");
			root.tag = "LiveDG";
			GameObject effect = new GameObject(liveEffect);
			effect.transform.SetParent(root.transform);
			effect.AddComponent<ParticleSystem>().Play();
		}

		return material;
	}
}
