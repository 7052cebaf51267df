/*
 * Moves a fireball along its local x axis and destroys shapes it hits. SetMode must choose red or
 * blue fire, which sets both the colour and which shapes the ball can kill. The ball removes
 * itself on the first trigger contact with anything that has no PlayerControl.
 */
using UnityEngine;

public class FireBall : MonoBehaviour {

	public SpriteRenderer ball;

	POWER_TYPE mode = POWER_TYPE.NONE;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {


		// Speed is 40 units per second, independent of frame rate.
		transform.Translate(Vector3.right * Time.deltaTime * 40);
	}

	public void SetMode(POWER_TYPE playerPower)
	{
		// Other power types are rejected, and mode keeps its previous value.
		if( playerPower != POWER_TYPE.FIRE_RED  &&  playerPower != POWER_TYPE.FIRE_BLUE)
		{
			Debug.LogError("Invalid MODE "+playerPower);
			return;
		}
		mode = playerPower;
		ball.color =  playerPower == POWER_TYPE.FIRE_BLUE ? Game.instance.PW_Blue : Game.instance.PW_Red;
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		ShapeAction sa = collision.gameObject.GetComponent<ShapeAction>();
		if(sa != null)
		{
			// Blue shapes die to either fire colour, but red shapes die only to red fire.
			if(sa.shape.type == PW_Shape.SHAPE_TYPE.BLUE)
			{
				sa.KillRequest(0.2f);
			}
			else if(sa.shape.type == PW_Shape.SHAPE_TYPE.RED  &&  mode == POWER_TYPE.FIRE_RED) 
			{
				// The red shape's action is reset and cleared before the kill request, 0.2 s
				// later.
				sa.shape.ResetAction();
				sa.shape.SetAction(PW_Shape.SHAPE_ACTION.NONE, true);
				sa.KillRequest(0.2f);
			}
		}

		PlayerControl pc = collision.gameObject.GetComponent<PlayerControl>();
		// Touching the player does not consume the ball, while any other collider does, even after
		// a kill.
		if(pc == null)
		{
			Destroy(gameObject);
		}
	}


}
