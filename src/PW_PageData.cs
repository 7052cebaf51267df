using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Données d'une page (le fichier .dat) : ses formes et ses blocs, plus ses textures en mémoire
/// </summary>
[Serializable]
public class PW_PageData
{
	[NonSerialized] public PW_Page page;

	public List<PW_Shape> shapes = new List<PW_Shape>();
	public List<PW_Bloc> blocs = new List<PW_Bloc>();

	[NonSerialized] public Texture2D textureBackground;		// l'image de la feuille
	[NonSerialized] public Texture2D textureBackscreen;		// le fond affiché derrière les formes
	[NonSerialized] public Texture2D textureTemp;			// l'image en cours de traitement

	public PW_PageData(PW_Page _page)
	{
		page = _page;
	}

	public void AddBloc(PW_Bloc.TYPE type)
	{
		PW_Bloc bloc = new PW_Bloc(type);
		bloc.position = page.position;
		blocs.Add(bloc);
		if (page.gameObject != null)
			bloc.GenerateMesh(page);
	}

	public int GetNumberOfShapes(PW_Shape.SHAPE_TYPE type)
	{
		int n = 0;
		foreach (PW_Shape shape in shapes)
		{
			if (shape != null && (type == PW_Shape.SHAPE_TYPE.ALL || shape.type == type))
				n++;
		}
		return n;
	}

	/// <summary>
	/// (Re)crée les objets des formes et des blocs, la page étant centrée sur position
	/// </summary>
	public bool GenerateMeshes(Vector3 position, COLLISION_TYPE collisionType, bool mask)
	{
		if (shapes == null)
			return false;

		foreach (PW_Shape shape in shapes)
		{
			if (shape == null || shape.type == PW_Shape.SHAPE_TYPE.INVALID)
				continue;
			if (shape.backgroundTexture == null)
				shape.backgroundTexture = textureBackground;
			if (shape.GenerateMesh(true, collisionType, mask))
			{
				shape.gameObject.transform.position += position;
				shape.maskGameObject.transform.position += position;
			}
		}

		if (blocs != null && page != null && page.gameObject != null)
		{
			foreach (PW_Bloc bloc in blocs)
			{
				if (bloc.gameObject != null)
					UnityEngine.Object.Destroy(bloc.gameObject);
				bloc.GenerateMesh(page);
			}
		}
		return true;
	}

	public void ActivatePhysics(PW_Level level)
	{
		foreach (PW_Shape shape in shapes)
		{
			if (shape != null)
				shape.ActivatePhysics(level);
		}
	}

	public void ClearMeshes()
	{
		foreach (PW_Shape shape in shapes)
		{
			if (shape != null)
				shape.Clear();
		}
		if (blocs == null)
			return;
		foreach (PW_Bloc bloc in blocs)
		{
			if (bloc.gameObject != null)
				UnityEngine.Object.Destroy(bloc.gameObject);
			bloc.gameObject = null;
		}
	}

	public void Clear()
	{
		ClearMeshes();
		textureBackground = null;
		textureBackscreen = null;
		textureTemp = null;
	}

	/// <summary>
	/// Enregistre path/name.dat, et les images que le chargement relit : name.png (la feuille)
	/// et namebs.png (le fond personnalisé)
	/// </summary>
	public bool SaveFile(string path, string name)
	{
		if (!Directory.Exists(path))
			Directory.CreateDirectory(path);
		if (textureBackground != null)
			File.WriteAllBytes(path + name + ".png", textureBackground.EncodeToPNG());
		if (textureBackscreen != null && page != null && page.backscreenType == PW_Page.BACKSCREEN_TYPE._CUSTOM)
			File.WriteAllBytes(path + name + "bs.png", textureBackscreen.EncodeToPNG());
		return Serializer.Save(path + name + ".dat", this);
	}

	public byte[] getData()
	{
		return Serializer.GetBytes(this);
	}
}
