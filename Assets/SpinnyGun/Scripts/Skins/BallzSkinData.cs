/*
 * A 3D ball skin asset that restyles a shared renderer: mesh, material and texture, child
 * attachments, death particle colors, and a trail whose color ramp is baked from a gradient.
 * Static fields are filled on the first Apply from the renderer's hierarchy and then shared by
 * every skin. They hold the base mesh and a copy of the base material for restoring defaults, the
 * trail object and its material, and the death particle. Apply removes the previous skin's
 * attachments and restores the base mesh or material before setting its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using TORDATRA.TelbetorStarterKit;

public class SkinDataComparer : IComparer
{
	public int Compare(System.Object x, System.Object y)
	{
		// Returns only the sign of the rarity difference; both arguments must be BallzSkinData.
		return Mathf.Clamp((int)((BallzSkinData)x).Rarity - (int)((BallzSkinData)y).Rarity, -1, 1);
	}

}

[CreateAssetMenu(fileName = "Skin", menuName = "Rush/Skin", order = 1)]
public class BallzSkinData : SkinData
{
	public Texture2D Texture;
	public Gradient TrailColor;
	public bool UseTrail = true;
	public SkinRarity Rarity;
	public bool Rotate = true;
	public GameObject[] Attachments;
	public  Material Material;
    public Mesh Mesh;

    /// <summary>
    /// Baked ramp textures, keyed by skin, so each gradient is baked once.
    /// </summary>
    static Dictionary<BallzSkinData, Texture2D> s_Gradients;
	static GameObject s_TrailObject;
	static Material s_TrailMaterial;

    static Mesh s_BaseMesh;
    /// <summary>
    /// Records whether the renderer shows a custom mesh or material, so the base one is put back
    /// only when a custom one was set.
    /// </summary>
    static bool s_ChangedMesh;
    static Material s_BaseMaterial;
    static bool s_ChangedMaterial;

    static GameObject[] s_Attachments;
    static ParticleSystem s_DeathParticle;

    static int s_RampPropertyID = -1;

	/// <summary>
	/// Each static is filled only while it is null, so the first renderer seen defines the shared
	/// base state. The renderer's parent must hold the particle system. If no trail is found, the
	/// method returns early and the trail statics and ramp id stay unset.
	/// </summary>
	void InitStatic(Renderer renderer)
	{
		if(s_Gradients == null)
		{
			s_Gradients = new Dictionary<BallzSkinData, Texture2D>();
		}

        if (s_BaseMesh == null)
            s_BaseMesh = renderer.GetComponent<MeshFilter>().sharedMesh;

        if (s_BaseMaterial == null)
        {
            s_BaseMaterial = new Material(renderer.sharedMaterial);
        }

        if(s_DeathParticle == null)
        {
            s_DeathParticle = renderer.transform.parent.GetComponentInChildren<ParticleSystem>(true);
        }

		TrailRenderer tr = renderer.transform.parent.GetComponentInChildren<TrailRenderer>();
		if(tr == null)
			return;
		
		if(s_TrailObject == null)
		{
			s_TrailObject = tr.gameObject;
		}
		if(s_TrailMaterial == null)
		{
			s_TrailMaterial = new Material(tr.sharedMaterial);
			tr.material = s_TrailMaterial;
		}

		if(s_RampPropertyID < 0)
		{
			s_RampPropertyID = Shader.PropertyToID("_Ramp");
		}
	}

	private static Texture2D GetGradientTexture(BallzSkinData skin)
	{
		Texture2D tex;
		if(s_Gradients.ContainsKey(skin))
		{
			tex = s_Gradients[skin];
		}
		else
		{
			// 256 × 2 texture without mipmaps, sampled bilinearly as a color ramp.
			tex = new Texture2D(256, 2, TextureFormat.RGBA32, false, false);
			tex.filterMode = FilterMode.Bilinear;

			for(int i = 0; i < 256; i++)
			{
				// Samples at i/256, so positions run from 0 to 255/256 and the gradient's end at
				// 1.0 is never sampled.
				Color c = skin.TrailColor.Evaluate(i / 256.0f);
				
				for(int j = 0; j < 2; j++)
				{
					tex.SetPixel(i, j, c);
				}
			}

			tex.Apply();
		}

		return tex;
	}
	
	public override void Apply(Renderer renderer)
	{
		InitStatic(renderer);

		// Update the mesh if it needs to be
        if (Mesh != null)
        {
            renderer.GetComponent<MeshFilter>().mesh = Mesh;
            s_ChangedMesh = true;
        }
        else if(s_ChangedMesh)
        {
            renderer.GetComponent<MeshFilter>().mesh = s_BaseMesh;
            s_ChangedMesh = false;
        }


        // Update the material if it needs to be
        if (Material != null)
        {
            // This writes the texture into the skin's own Material asset, not into a copy.
            if(Texture != null)
                Material.mainTexture = Texture;
            
            renderer.material = Material;
            s_ChangedMaterial = true;
        }
        else if(s_ChangedMaterial)
        {
            // The base material takes this skin's Texture even when Texture is null.
            s_BaseMaterial.mainTexture = Texture;
            renderer.material = s_BaseMaterial;
            s_ChangedMaterial = false;
        }
        else
        {
            s_BaseMaterial.mainTexture = Texture;
            renderer.material = s_BaseMaterial;
        }

        // Update attachdments
        if(s_Attachments != null)
        {
            for (int i = 0; i < s_Attachments.Length; ++i)
                UnityEngine.Object.DestroyImmediate(s_Attachments[i]);
            s_Attachments = null;
        }
        if(Attachments != null && Attachments.Length > 0)
        {
            s_Attachments = new GameObject[Attachments.Length];
            for(int i = 0; i < Attachments.Length; ++i)
            {
                var go = GameObject.Instantiate(Attachments[i], renderer.transform, false);
                go.transform.localPosition = new Vector3(0, 0, 0);
                s_Attachments[i] = go;
            }
        }

        // Copies the trail gradient onto the particle's color over lifetime; s_DeathParticle must
        // be set.
        ApplyToDeathParticle(s_DeathParticle);
		
		if(s_TrailObject == null)
			return;
		
		if(!UseTrail)
		{
			s_TrailObject.SetActive(false);
			return;
		}

		Texture2D tex = GetGradientTexture(this);
		
		// Update trail material
		s_TrailObject.SetActive(true);
		// Storing the bake here lets later Apply calls for the same skin reuse it.
		s_Gradients[this] = tex;
		
		
		s_TrailMaterial.SetTexture(s_RampPropertyID, tex);
			
		TrailRenderer t = renderer.transform.parent.GetComponentInChildren<TrailRenderer>();
		// The ramp is set both on the shared trail material and on the trail renderer's own
		// material.
		t.material.SetTexture(s_RampPropertyID, tex);
	}

    public void ApplyToDeathParticle(ParticleSystem particle)
    {
        ParticleSystem.ColorOverLifetimeModule colorOverLifetime = particle.colorOverLifetime;
        colorOverLifetime.color = TrailColor;
    }
}
