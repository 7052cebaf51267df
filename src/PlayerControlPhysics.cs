/*
 * Lets device tilt steer the player: each Update copies Input.acceleration, scaled by 100, into
 * global 2D gravity, rolls the transform by its velocity, and flashes the mesh red and white while
 * dead. Touching a RED shape calls Injured.
 */
using UnityEngine;

public class PlayerControlPhysics : PlayerControl
{
	struct PW_Input
	{
		public bool clic;
		public bool clicDown;
		public Vector2 position;
	};
	PW_Input wpInput = new PW_Input();


	void Awake() {

		acceleration = Vector2.zero;

		MeshRenderer mesh = GetComponentInChildren<MeshRenderer>();
		// Reading mesh.material gives this renderer its own material instance, so the color change
		// stays local.
		Material material = mesh.material;
		material.color = Color.white;
	}

	const float appliedForceOnGround = 20f;
	const float appliedForceInAir = 1.3f;
	const float velocityMax = 30f;

	public bool doubleTouchReady;

	private Vector2 acceleration = Vector2.zero;

	void OnCollisionEnter2D(Collision2D collision)
	{
		// Nearest point check
		ShapeAction shapeAction = collision.gameObject.GetComponent<ShapeAction> ();
		if(shapeAction != null)
		{
			if(shapeAction.shape.type == PW_Shape.SHAPE_TYPE.RED)
			{
				Injured();
			}
		}
	}

	public override void Restart()
	{
		base.Restart();
		if(GetComponent<Rigidbody2D>() != null)
		{
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
	}
	
	void UpdateInputs() {
		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			wpInput.clic = Input.GetMouseButton(0);
			wpInput.position = Input.mousePosition;
		}
		else
		{
			if(Input.touchCount != 0)
			{
				Touch t = Input.GetTouch(0);
				// clic holds while the touch is stationary or moving; clicDown and the position
				// update only on the Began frame.
				wpInput.clic = (t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved);
				if(t.phase == TouchPhase.Began)
				{
					wpInput.clicDown = true;

					wpInput.clic = true;
					wpInput.position = t.position;
				}
				else
				{
					wpInput.clicDown = false;
				}
			}
			else
			{
				wpInput.clicDown = false;
				wpInput.clic = false;
			}
		}
	}

	public override void Update()
	{
		base.Update();
		if(dead)
		{
			MeshRenderer mesh = GetComponentInChildren<MeshRenderer>();
			Material material = mesh.material;
			material.color = (Time.time % 0.3f) > 0.15f ? Color.red : Color.white; 
		}

		acceleration = Input.acceleration;
		if(GetComponent<Rigidbody2D>() != null)
		{
			// Rotation is velocity divided by scale, so a smaller body turns more for the same
			// speed.
			transform.Rotate(Vector3.down, 2f * GetComponent<Rigidbody2D>().velocity.x / transform.localScale.x);
			transform.Rotate(Vector3.right, 2f * GetComponent<Rigidbody2D>().velocity.y / transform.localScale.y);
		}
		// Gravity is replaced every frame; a 1 g tilt gives a gravity magnitude of 100.
		Physics2D.gravity = 100f*acceleration;
	}
}
