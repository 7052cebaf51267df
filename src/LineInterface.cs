/*
 * Draws a line strip through the positions in dotSelected after the camera renders, using
 * immediate-mode GL in normalized screen space. Awake stores the component in the static instance
 * field.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 1591


public class LineInterface : MonoBehaviour {

    public Material matLines;
    public static LineInterface instance;
    public RectTransform[] dotSelected;

    void Awake()
    {
        instance = this;	
    }
	
	void Update () {
		
	}

    void OnPostRender()
    {
        if (!matLines)
        {
            Debug.LogError("Please Assign a material on the inspector");
            return;
        }

        if (dotSelected != null && dotSelected.Length > 1)
        {
            // The strip starts at the second-to-last element, then visits every even index: with
            // five entries it draws 3→0, 0→2, 2→4.
            Vector2 first = Camera.main.WorldToScreenPoint(dotSelected[dotSelected.Length - 2].gameObject.transform.position);


            // GL.LoadOrtho maps 0..1 to the screen, so pixel coordinates are divided by screen
            // size.
            first = new Vector2(first.x / Screen.width, first.y / Screen.height);

            GL.PushMatrix();
            matLines.SetPass(0);
            GL.LoadOrtho();

            GL.Begin(GL.LINES);

            for (int i = 0; i < dotSelected.Length; i+=2)
            {
                Vector2 second = Camera.main.WorldToScreenPoint(dotSelected[i].gameObject.transform.position);

                second = new Vector2(second.x / Screen.width, second.y / Screen.height);

                GL.Vertex(first);
                GL.Vertex(second);

                // Two extra copies shifted one pixel along each diagonal widen the one-pixel GL
                // line.
                Vector2 thick = new Vector2(1f / Screen.width, 1f / Screen.height);
                GL.Vertex(first + thick);
                GL.Vertex(second + thick);
                GL.Vertex(first - thick);
                GL.Vertex(second - thick);

                thick = new Vector2(-1f / Screen.width, 1f / Screen.height);
                GL.Vertex(first + thick);
                GL.Vertex(second + thick);
                GL.Vertex(first - thick);
                GL.Vertex(second - thick);

                // Each segment's end becomes the next segment's start.
                first = second;
            }

            GL.End();
            GL.PopMatrix();
        }
    }
}
