/*
 * Draws an animated ocean displacement map into a serialized RenderTexture each frame with the
 * hidden shader Hidden/OceanDisplacement. Four wave settings, scales and a UV-to-world matrix are
 * pushed to the material before every draw. Pass 0 seeds the map from the bow texture, then passes
 * 1 and 2 animate it by ping-ponging through a temporary texture.
 */
using System;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

public class OceanDisplacementMap : MonoBehaviourWithLogger {

	private Shader displacementShader;
	private Material material;

	// This hold the output
	[SerializeField]
	private RenderTexture displacementMap;
	// The optional bow texture
	[SerializeField]
	private Texture2D bowTexture;

	[Serializable()]
	private class WaveSettings {

		[SerializeField, Range(-180.0f, 180.0f)]
		private float direction = 0;
		[SerializeField()]
		private float amplitude = 0.1f;
		[SerializeField()]
		private float length = 1.0f;
		[SerializeField, Range(0.0f, 2.0f)]
		private float speed = 0.2f;

		/// <summary>
		/// Packs one wave as (kx, ky, amplitude, speed), where (kx, ky) is the unit direction
		/// scaled by the wave number 2π/length. For length 2 and direction 90 this is about (0,
		/// 3.14, amplitude, speed).
		/// </summary>
		public Vector4 WaveParamVector {
			get {
				// Make sure length is not zero
				if (length <= 0) {
					// The clamp writes back into the serialized field, so the stored length stays
					// positive after the first read.
					length = 0.001f;
				}
				// return our wave as a Vector4
				float frequency = 2.0f * Mathf.PI / length;
				// Rotating the X axis about Z by direction degrees gives (cos, sin) of that angle
				// in the XY plane.
				Vector2 waveDirection = Quaternion.Euler(0.0f, 0.0f, direction) * new Vector3(1.0f, 0.0f, 0.0f);
				waveDirection.Normalize();
				return new Vector4(frequency * waveDirection.x, frequency * waveDirection.y, amplitude, speed);
			}
		}
	}

	[SerializeField()]
	private WaveSettings wave1;
	[SerializeField()]
	private WaveSettings wave2;
	[SerializeField()]
	private WaveSettings wave3;
	[SerializeField()]
	private WaveSettings wave4;

	[SerializeField()]
	private UVWToWorldXYZTransform worldPatchPosition;
	[SerializeField()]
	private UVWToWorldXYZTransform shipPosition;

	[SerializeField()]
	private Vector2 uvScale = new Vector2(1, 1);

	[SerializeField()]
	private float bowWaveHeight = 1;
	[SerializeField(), Range(0.0f, 2.0f)]
	private float globalSpeed = 1;
	[SerializeField, Range(1.0f, 10.0f)]
	private float wavePower = 1;
	[SerializeField, Range(0.0f, 4.0f)]
	private float displacementScale = 1;
 
	private void Awake() {
		this.displacementShader = Shader.Find("Hidden/OceanDisplacement");
		if (this.displacementShader == null) {
			Debug.LogErrorFormat("Shader Hidden/OceanDisplacement not found");
		}
		this.material = new Material(this.displacementShader);
		// Parameters are sent once here so the material is set up before the first Update.
		this.UpdateParameters();
	}

	void UpdateParameters() {
		if (this.material != null) {
			this.material.SetVector("_Wave1DirAmpPhase", wave1.WaveParamVector);
			this.material.SetVector("_Wave2DirAmpPhase", wave2.WaveParamVector);
			this.material.SetVector("_Wave3DirAmpPhase", wave3.WaveParamVector);
			this.material.SetVector("_Wave4DirAmpPhase", wave4.WaveParamVector);
		
			this.material.SetVector("_UvScale", this.uvScale);

			this.material.SetFloat("_TimeScale", this.globalSpeed);
			this.material.SetFloat("_WavePower", this.wavePower);
			this.material.SetFloat("_DisplacementScale", this.displacementScale);

			// Identity is used when no patch transform is assigned, so UVs map straight to world
			// coordinates.
			Matrix4x4 uv2World = Matrix4x4.identity;
			Matrix4x4 world2UV = Matrix4x4.identity;
			if (worldPatchPosition != null) {
				uv2World = worldPatchPosition.UV2World;
				if (shipPosition != null) {
					world2UV = shipPosition.World2UV;
				}
			}

			// Add our transform matrix
			this.material.SetMatrix("_UV2World", uv2World);
			this.material.SetMatrix("_World2UV", world2UV);
		}
	}

	void OnValdiate() {
		this.UpdateParameters();
	}

	void Update() {
		
		// Parameters are sent again every frame, so inspector and runtime changes show up
		// immediately.
		this.UpdateParameters();

		// Get a temp buffer the same size as our output texture
		RenderTexture tempTexture = RenderTexture.GetTemporary(this.displacementMap.width, this.displacementMap.height,
			this.displacementMap.depth,
			this.displacementMap.format);

		// Copy over the bow height with 1 pass
		Graphics.Blit(this.bowTexture, this.displacementMap, this.material, 0);
		
		// Generate our displacement map displacement map with 2 passes (for the animation)
		Graphics.Blit(this.displacementMap, tempTexture, this.material, 1);
		// Pass 1 reads the map and writes the temporary texture, then pass 2 writes the result
		// back, because one blit cannot read and write the same texture. The temporary texture
		// matches the map's size, depth and format, so the copy back is one to one.
		Graphics.Blit(tempTexture, this.displacementMap, this.material, 2);

		// Make sure we release our temp buffer
		RenderTexture.ReleaseTemporary(tempTexture);
	}
}
