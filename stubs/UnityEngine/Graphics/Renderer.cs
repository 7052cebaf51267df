// Stand-in for Unity's Renderer components and MeshFilter (materials, sprite, mesh held as set), not the real engine.
namespace UnityEngine
{
	public class Renderer : Behaviour, ICloneFixup
	{
		Material[] shared = new Material[0];
		bool instanced;		// the materials are this renderer's own copies

		public Material sharedMaterial
		{
			get => shared.Length > 0 ? shared[0] : null;
			set { shared = new[] { value }; instanced = false; }
		}
		public Material[] sharedMaterials
		{
			get => (Material[])shared.Clone();
			set { shared = (Material[])value.Clone(); instanced = false; }
		}

		// Reading material gives this renderer its own copy of the shared one (a blank one if it has none)
		public Material material
		{
			get
			{
				if (shared.Length == 0 || shared[0] == null) shared = new[] { new Material((Shader)null) };
				Own();
				return shared[0];
			}
			set { shared = new[] { value }; instanced = true; }
		}
		public Material[] materials
		{
			get { Own(); return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); instanced = true; }
		}

		void Own()
		{
			if (instanced) return;
			for (int i = 0; i < shared.Length; i++)
				if (shared[i] != null) shared[i] = new Material(shared[i]);
			instanced = true;
		}

		void ICloneFixup.AfterClone() => instanced = false;
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	}
}
