using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Une forme de couleur trouvée sur la feuille : son contour (en pixels de l'image), ses faces,
/// son action (déplacement, rotation...) et, une fois générée, son objet dans la scène.
/// </summary>
[Serializable]
public class PW_Shape
{
	// Ordre des lignes de LevelConfig.blocHitAction : BLUE, RED, GREEN, BLACK (puis le joueur)
	public enum SHAPE_TYPE
	{
		BLUE = 0,
		RED,
		GREEN,
		BLACK,
		NORMAL,
		BACKGROUND,
		INVALID,
		ALL
	}

	public enum SHAPE_ACTION
	{
		NONE,
		MOVE,
		TRANSLATE,
		ROTATE,
		VIBRATE
	}

	public const float DEPTH = 10f;					// épaisseur du volume de la forme
	private const float ROTATE_SPEED = 20f;			// degrés par seconde pour une vitesse de 1
	private const float ALIGNED = 0.5f;				// écart (pixels) sous lequel un point est aligné
	private const float MASK_Z = -1f;				// le masque est juste devant la feuille

	private static readonly int[] DX = { -1, -1, 0, 1, 1, 1, 0, -1 };
	private static readonly int[] DY = { 0, -1, -1, -1, 0, 1, 1, 1 };

	public SHAPE_TYPE type;
	public SHAPE_ACTION action = SHAPE_ACTION.NONE;
	public float value1;							// vitesse (MOVE : décalage en x)
	public float value2;							// amplitude (MOVE : décalage en y)

	public List<Point2D> surfacePt = new List<Point2D>();
	public int[] faces;
	public int imageWidth = 512;
	public int imageHeight = 512;

	[NonSerialized] public GameObject gameObject;
	[NonSerialized] public GameObject maskGameObject;
	[NonSerialized] public Texture2D backgroundTexture;

	[NonSerialized] private bool originSet;
	[NonSerialized] private Vector3 origin;
	[NonSerialized] private Quaternion originRotation;

	public PW_Shape(SHAPE_TYPE _type)
	{
		type = _type;
	}

	/// <param name="position">Premier pixel trouvé (le remplissage l'ajoute ensuite)</param>
	public PW_Shape(Vector2 position, SHAPE_TYPE _type, Texture2D background)
	{
		type = _type;
		backgroundTexture = background;
		if (background != null)
		{
			imageWidth = background.width;
			imageHeight = background.height;
		}
	}

	public int nbPoints
	{
		get { return surfacePt.Count; }
	}

	public void AddPoint(Point2D pt)
	{
		surfacePt.Add(pt);
	}

	#region Couleur

	public Color GetColor()
	{
		switch (type)
		{
			case SHAPE_TYPE.BLUE: return new Color(0f, 0f, 1f);
			case SHAPE_TYPE.RED: return new Color(1f, 0f, 0f);
			case SHAPE_TYPE.GREEN: return new Color(0f, 1f, 0f);
			case SHAPE_TYPE.BLACK: return new Color(0f, 0f, 0f);
			case SHAPE_TYPE.NORMAL: return new Color(0.5f, 0.5f, 0.5f);
			default: return new Color(1f, 1f, 1f);
		}
	}

	public void SetColor(Color color)
	{
		if (gameObject == null) return;
		Renderer renderer = gameObject.GetComponent<Renderer>();
		if (renderer != null) renderer.material.color = color;
	}

	#endregion

	#region Contour

	private bool IsPixel(PW_LevelProcessing proc, int x, int y)
	{
		return x >= 0 && y >= 0 && x < proc.width && y < proc.height && proc.background[x, y].shape == this;
	}

	// Le contour suit les pixels de la forme élargis d'un pixel : le remplissage saute des trous
	// de 2 pixels, ainsi la forme reste d'un seul tenant
	private bool IsMine(PW_LevelProcessing proc, int x, int y)
	{
		for (int i = x - 1; i <= x + 1; i++)
			for (int j = y - 1; j <= y + 1; j++)
				if (IsPixel(proc, i, j)) return true;
		return false;
	}

	private static int Direction(int dx, int dy)
	{
		for (int d = 0; d < 8; d++)
			if (DX[d] == dx && DY[d] == dy) return d;
		return 0;
	}

	/// <summary>
	/// Suit le bord des pixels de la forme depuis (sx, sy) dont le voisin de gauche est dehors
	/// </summary>
	private List<Point2D> Trace(PW_LevelProcessing proc, int sx, int sy)
	{
		List<Point2D> pts = new List<Point2D>();
		int x = sx, y = sy, back = 0;
		int firstX = -1, firstY = -1;
		int max = 4 * proc.width * proc.height + 8;
		for (int n = 0; n < max; n++)
		{
			int d = -1;
			for (int k = 1; k <= 8 && d < 0; k++)
			{
				int dd = (back + k) % 8;
				if (IsMine(proc, x + DX[dd], y + DY[dd])) d = dd;
			}
			if (d < 0)
			{
				pts.Add(new Point2D(x, y));
				break;
			}
			int nx = x + DX[d], ny = y + DY[d];
			if (x == sx && y == sy)
			{
				if (n == 0) { firstX = nx; firstY = ny; }
				else if (nx == firstX && ny == firstY) break;
			}
			pts.Add(new Point2D(x, y));
			int p = (d + 7) % 8;
			back = Direction(x + DX[p] - nx, y + DY[p] - ny);
			x = nx;
			y = ny;
		}
		return pts;
	}

	/// <summary>
	/// Contour extérieur de la forme, lu dans les pixels du traitement autour de ses points
	/// </summary>
	public void ConcaveHullWindowed(PW_LevelProcessing proc)
	{
		if (surfacePt.Count == 0) return;
		imageWidth = proc.width;
		imageHeight = proc.height;

		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Point2D p in surfacePt)
		{
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		int x0 = Mathf.Max(0, (int)minX - 6), x1 = Mathf.Min(proc.width - 1, (int)maxX + 6);
		int y0 = Mathf.Max(0, (int)minY - 6), y1 = Mathf.Min(proc.height - 1, (int)maxY + 6);
		for (int x = x0; x <= x1; x++)
		{
			for (int y = y0; y <= y1; y++)
			{
				if (IsMine(proc, x, y))
				{
					surfacePt = Trace(proc, x, y);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Contour extérieur plus le bord intérieur qui passe par inner (un trou), reliés par un pont
	/// </summary>
	public void ConcaveHullWindowed(PW_LevelProcessing proc, Point2D inner)
	{
		ConcaveHullWindowed(proc);
		int sx = (int)inner.x, sy = (int)inner.y;
		while (IsMine(proc, sx - 1, sy)) sx--;
		List<Point2D> hole = Trace(proc, sx, sy);

		int k = 0;
		float best = float.MaxValue;
		for (int i = 0; i < surfacePt.Count; i++)
		{
			float dx = surfacePt[i].x - hole[0].x, dy = surfacePt[i].y - hole[0].y;
			if (dx == 0 && dy == 0) return;				// ce bord est l'extérieur : pas de trou
			if (dx * dx + dy * dy < best) { best = dx * dx + dy * dy; k = i; }
		}

		List<Point2D> pts = new List<Point2D>(surfacePt.Count + hole.Count + 2);
		pts.AddRange(surfacePt.GetRange(0, k + 1));
		pts.AddRange(hole);
		pts.Add(hole[0]);
		pts.AddRange(surfacePt.GetRange(k, surfacePt.Count - k));
		surfacePt = pts;
	}

	/// <summary>
	/// Lisse le contour (moyenne sur window points de chaque côté) en gardant un point sur step
	/// </summary>
	public void Smooth(int window, int step)
	{
		if (window < 0) window = 2;
		if (step < 1) step = 2;
		int n = surfacePt.Count;
		if (n < 3) return;

		List<Point2D> pts = new List<Point2D>(n / step + 1);
		for (int i = 0; i < n; i += step)
		{
			float x = 0, y = 0;
			for (int k = -window; k <= window; k++)
			{
				Point2D p = surfacePt[((i + k) % n + n) % n];
				x += p.x;
				y += p.y;
			}
			pts.Add(new Point2D(x / (2 * window + 1), y / (2 * window + 1)));
		}
		surfacePt = pts;
	}

	private static float Cross(Point2D o, Point2D a, Point2D b)
	{
		return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
	}

	private static bool Same(Point2D a, Point2D b)
	{
		return a.x == b.x && a.y == b.y;
	}

	private void RemoveAlignedPoints()
	{
		int n = surfacePt.Count;
		List<Point2D> pts = new List<Point2D>(n);
		for (int i = 0; i < n; i++)
		{
			Point2D b = surfacePt[i];
			if (pts.Count > 0)
			{
				Point2D a = pts[pts.Count - 1];
				Point2D c = surfacePt[(i + 1) % n];
				float len = Mathf.Sqrt((c.x - a.x) * (c.x - a.x) + (c.y - a.y) * (c.y - a.y));
				if (Same(a, b) || Mathf.Abs(Cross(a, b, c)) <= ALIGNED * len) continue;
			}
			pts.Add(b);
		}
		surfacePt = pts;
	}

	private static float Area(List<Point2D> pts)
	{
		float a = 0;
		for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
			a += pts[j].x * pts[i].y - pts[i].x * pts[j].y;
		return a / 2f;
	}

	/// <summary>
	/// Découpe le contour en triangles (oreilles) : faces, 3 indices de surfacePt par triangle
	/// </summary>
	public void Triangulate(bool removeAlignedPoints)
	{
		faces = null;
		if (removeAlignedPoints) RemoveAlignedPoints();
		int n = surfacePt.Count;
		if (n < 3) return;

		List<int> idx = new List<int>(n);
		for (int i = 0; i < n; i++) idx.Add(i);
		if (Area(surfacePt) < 0) idx.Reverse();

		List<int> tris = new List<int>();
		int cur = 0, tries = 0;
		while (idx.Count > 3)
		{
			int cnt = idx.Count;
			cur %= cnt;
			int ia = idx[(cur + cnt - 1) % cnt], ib = idx[cur], ic = idx[(cur + 1) % cnt];
			Point2D A = surfacePt[ia], B = surfacePt[ib], C = surfacePt[ic];
			float cross = Cross(A, B, C);
			bool ear = cross > 0f;
			for (int k = 0; ear && k < cnt; k++)
			{
				Point2D P = surfacePt[idx[k]];
				if (Same(P, A) || Same(P, B) || Same(P, C)) continue;
				if (P.PointInTriangle(A, B, C)) ear = false;
			}
			// Point plat ou tour complet sans oreille : on retire le point quand même
			if (ear || cross == 0f || tries > cnt)
			{
				if (cross > 0f)
				{
					tris.Add(ia);
					tris.Add(ib);
					tris.Add(ic);
				}
				idx.RemoveAt(cur);
				tries = 0;
			}
			else
			{
				cur++;
				tries++;
			}
		}
		if (Cross(surfacePt[idx[0]], surfacePt[idx[1]], surfacePt[idx[2]]) > 0f)
			tris.AddRange(idx);

		if (tris.Count > 0)
			faces = tris.ToArray();
	}

	private bool Inside(Point2D p)
	{
		bool inside = false;
		for (int i = 0, j = surfacePt.Count - 1; i < surfacePt.Count; j = i++)
		{
			Point2D a = surfacePt[i], b = surfacePt[j];
			if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
				inside = !inside;
		}
		return inside;
	}

	/// <summary>
	/// La forme est-elle entièrement dans ce contour ? (au plus precision de ses points testés)
	/// </summary>
	public bool Contains(PW_Shape shape, float precision)
	{
		if (shape == null || shape == this || shape.surfacePt.Count == 0 || surfacePt.Count < 3) return false;
		int step = Mathf.Max(1, (int)(shape.surfacePt.Count / Mathf.Max(1f, precision)));
		for (int i = 0; i < shape.surfacePt.Count; i += step)
		{
			if (!Inside(shape.surfacePt[i])) return false;
		}
		return true;
	}

	/// <summary>
	/// Point du contour le plus proche du centre de la forme
	/// </summary>
	public Point2D GetPointNearCenter()
	{
		float cx = 0, cy = 0;
		foreach (Point2D p in surfacePt)
		{
			cx += p.x;
			cy += p.y;
		}
		cx /= surfacePt.Count;
		cy /= surfacePt.Count;

		Point2D best = surfacePt[0];
		float d = float.MaxValue;
		foreach (Point2D p in surfacePt)
		{
			float dd = (p.x - cx) * (p.x - cx) + (p.y - cy) * (p.y - cy);
			if (dd < d) { d = dd; best = p; }
		}
		return best;
	}

	#endregion

	#region Maillage

	// Pixel de l'image -> coordonnées dans la page (centrée, PAGE_SIZE de large)
	private Vector3 ToPage(Point2D p)
	{
		return new Vector3((p.x / imageWidth - 0.5f) * PW_Page.PAGE_SIZE, (p.y / imageHeight - 0.5f) * PW_Page.PAGE_SIZE, 0f);
	}

	private Mesh BuildMesh(Vector3 center, bool sides)
	{
		int n = surfacePt.Count;
		Vector3[] vertices = new Vector3[sides ? 2 * n : n];
		Vector2[] uv = new Vector2[vertices.Length];
		for (int i = 0; i < n; i++)
		{
			Vector3 v = ToPage(surfacePt[i]) - center;
			Vector2 t = new Vector2(surfacePt[i].x / imageWidth, surfacePt[i].y / imageHeight);
			vertices[i] = new Vector3(v.x, v.y, sides ? -DEPTH : 0f);
			uv[i] = t;
			if (sides)
			{
				vertices[n + i] = new Vector3(v.x, v.y, 0f);
				uv[n + i] = t;
			}
		}

		List<int> triangles = new List<int>(faces);
		if (sides)
		{
			for (int i = 0; i < n; i++)
			{
				int j = (i + 1) % n;
				triangles.AddRange(new int[] { i, n + i, j, j, n + i, n + j });
			}
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// Crée l'objet de la forme (volume, rendu teinté, collision, ShapeAction) et son masque :
	/// une plaque couleur papier à la place d'origine, visible si mask (le fond est la photo),
	/// qui sert aussi à toucher la forme.
	/// </summary>
	public bool GenerateMesh(bool textured, COLLISION_TYPE collisionType, bool mask)
	{
		Clear();
		if (faces == null || surfacePt.Count < 3) return false;

		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Point2D p in surfacePt)
		{
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		Vector3 center = ToPage(new Point2D((minX + maxX) / 2f, (minY + maxY) / 2f));

		Mesh mesh = BuildMesh(center, true);
		gameObject = new GameObject(type.ToString());
		gameObject.transform.position = center;
		gameObject.AddComponent<MeshFilter>().mesh = mesh;
		MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
		renderer.material = new Material(Shader.Find("Unlit/Texture"));
		if (textured) renderer.material.mainTexture = backgroundTexture;
		renderer.material.color = GetColor();

		Vector2[] outline = new Vector2[surfacePt.Count];
		for (int i = 0; i < outline.Length; i++) outline[i] = ToPage(surfacePt[i]) - center;
		switch (collisionType)
		{
			case COLLISION_TYPE.COL_2D_EDGE:
				Vector2[] closed = new Vector2[outline.Length + 1];
				outline.CopyTo(closed, 0);
				closed[outline.Length] = outline[0];
				gameObject.AddComponent<EdgeCollider2D>().points = closed;
				break;
			case COLLISION_TYPE.COL_2D_POLYGON:
				gameObject.AddComponent<PolygonCollider2D>().points = outline;
				break;
			case COLLISION_TYPE.COL_3D:
				gameObject.AddComponent<MeshCollider>().sharedMesh = mesh;
				break;
		}
		// Pas de contact 2D avant qu'ActivatePhysics donne le niveau
		Collider2D collider2D = gameObject.GetComponent<Collider2D>();
		if (collider2D != null) collider2D.enabled = false;

		ShapeAction shapeAction = gameObject.AddComponent<ShapeAction>();
		shapeAction.shape = this;
		shapeAction.enabled = false;

		Mesh maskMesh = BuildMesh(center, false);
		maskGameObject = new GameObject("MASK");
		maskGameObject.transform.position = center + new Vector3(0f, 0f, MASK_Z);
		maskGameObject.AddComponent<MeshFilter>().mesh = maskMesh;
		MeshRenderer maskRenderer = maskGameObject.AddComponent<MeshRenderer>();
		maskRenderer.material = new Material(Shader.Find("Unlit/Color"));
		maskRenderer.material.color = Color.white;
		maskRenderer.enabled = mask;
		maskGameObject.AddComponent<MeshCollider>().sharedMesh = maskMesh;
		return true;
	}

	/// <summary>
	/// En jeu : la forme reçoit le niveau, réagit aux contacts et joue son action
	/// </summary>
	public void ActivatePhysics(PW_Level level)
	{
		if (gameObject == null) return;
		ShapeAction shapeAction = gameObject.GetComponent<ShapeAction>();
		if (shapeAction == null) return;
		shapeAction.level = level;
		shapeAction.enabled = true;
		Collider2D collider2D = gameObject.GetComponent<Collider2D>();
		if (collider2D != null) collider2D.enabled = true;
	}

	public void Clear()
	{
		if (gameObject != null) UnityEngine.Object.Destroy(gameObject);
		if (maskGameObject != null) UnityEngine.Object.Destroy(maskGameObject);
		gameObject = null;
		maskGameObject = null;
		originSet = false;
	}

	#endregion

	#region Actions

	private void KeepOrigin()
	{
		if (originSet) return;
		origin = gameObject.transform.localPosition;
		originRotation = gameObject.transform.localRotation;
		originSet = true;
	}

	/// <summary>
	/// Place la forme selon son action à l'instant présent (une fois tombée, la physique la mène)
	/// </summary>
	public void DoAction()
	{
		if (gameObject == null) return;
		KeepOrigin();
		if (gameObject.GetComponent<Rigidbody2D>() != null || gameObject.GetComponent<Rigidbody>() != null) return;

		Transform t = gameObject.transform;
		float time = Time.time;
		switch (action)
		{
			case SHAPE_ACTION.MOVE:
				t.localPosition = origin + new Vector3(value1, value2, 0f);
				break;
			case SHAPE_ACTION.TRANSLATE:
				// vitesse positive : aller-retour horizontal, négative : vertical
				float d = value2 * Mathf.Sin(time * Mathf.Abs(value1));
				t.localPosition = origin + (value1 > 0 ? new Vector3(d, 0f, 0f) : new Vector3(0f, d, 0f));
				break;
			case SHAPE_ACTION.ROTATE:
				t.localRotation = originRotation * Quaternion.Euler(0f, 0f, time * value1 * ROTATE_SPEED);
				break;
			case SHAPE_ACTION.VIBRATE:
				float a = 0.1f * value2;
				t.localPosition = origin + new Vector3(a * Mathf.Sin(time * value1 * 60f), a * Mathf.Sin(time * value1 * 47f), 0f);
				break;
		}
	}

	public void ResetAction()
	{
		if (gameObject == null) return;
		KeepOrigin();
		gameObject.transform.localPosition = origin;
		gameObject.transform.localRotation = originRotation;
	}

	/// <summary>
	/// Change l'action ; vitesse et amplitude par défaut en passant d'une action fixe à une animée
	/// </summary>
	public void SetAction(SHAPE_ACTION newAction, bool reset)
	{
		if (newAction != action)
		{
			if (newAction == SHAPE_ACTION.MOVE || newAction == SHAPE_ACTION.NONE)
			{
				value1 = 0f;
				value2 = 0f;
			}
			else if (action == SHAPE_ACTION.MOVE || action == SHAPE_ACTION.NONE)
			{
				value1 = 1f;
				value2 = 20f;
			}
			action = newAction;
		}
		if (reset) ResetAction();
	}

	#endregion
}
