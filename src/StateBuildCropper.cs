/*
 * Lets the player frame a loaded sheet image with eight draggable dots, rotate it in quarter
 * turns, then resample the framed area into a square PNG. Init loads the scenario's file into a
 * texture and sizes the display. Update then handles single-touch drags: it moves one dot, one
 * edge, or the whole frame, and rotation animations. UpdateCorner re-clamps the dots and redraws
 * the outline after every change. OnClickCrop schedules DoCrop a few frames later. DoCrop writes
 * the result and hands the scenario to the next state.
 */
using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;

public class StateBuildCropper : StateProcess
{
	bool debug=false;

	/// <summary>
	/// Final output size of the crop, and also the source of the 128-unit minimum corner spacing
	/// (512/4) used by LockEdges and UpdateCorner.
	/// </summary>
	public const int CROPPER_SIZE = 512;

	public RawImage rawImage_sheet;
	/// <summary>
	/// Even indices are corners, clockwise from top-left (0 top-left, 2 top-right, 4 bottom-right,
	/// 6 bottom-left); odd indices are edge midpoints kept between their two neighbours.
	/// </summary>
	public RectTransform[] dots = new RectTransform[8];

	Texture2D texture2D;

	Camera mainCamera;

	Scenario scenario;

	/// <summary>
	/// 0 when idle, otherwise the sign of the running rotation: -1 for right, 1 for left.
	/// </summary>
	int rotating = 0;
	float rotatingTime = -1;

	/// <summary>
	/// Dot grabbed by the current touch, or null; it is drawn in the highlight colour.
	/// </summary>
	RectTransform currentDot;
	/// <summary>
	/// Set when a touch starts far from every dot, so the whole frame follows the finger until
	/// release.
	/// </summary>
	bool moveAll=false;

	public RectTransform[] lines;
	public Material mat;
	Vector3 mousePos;

	public RectTransform buttonRight;
	public RectTransform buttonLeft;
	public RectTransform buttonOK;
	public RectTransform buttonBack;
	/// <summary>
	/// Screen rects of the buttons, cached in Init so touches that start on a button never grab a
	/// dot.
	/// </summary>
	Rect rectButtonRight;
	Rect rectButtonLeft;
	Rect rectButtonOK;
	Rect rectButtonBack;
	public GameObject imageSquare;
	public GameObject imageNSquare;

	bool squareMode = true;

	/// <summary>
	/// Frames left before DoCrop runs; -1 means no crop is pending.
	/// </summary>
	int cropRequest=-1;

	public override void Init()
	{
		// get scenario
		scenario = extra as Scenario;
		
		if(scenario==null)
		{
			Debug.LogError("No extra scenario");
			Process.SetState(typeof(StateMainMenu));
			return;
		}

		// Clearing this lets a re-entered screen accept input again after an earlier crop.
		cropRequest = -1;

		buttonRight.gameObject.SetActive(true);
		buttonLeft.gameObject.SetActive(true);
		buttonOK.gameObject.SetActive(true);
		buttonBack.gameObject.SetActive(true);

		// Placeholder texture; it stays 4x4 when the scenario has no filename, because LoadImage
		// replaces size and pixels only when a file is read.
		texture2D = new Texture2D(4,4);
		if(!string.IsNullOrEmpty(scenario.filename))
		{
			if(debug) Debug.Log("Receiving "+scenario.filename);
			byte[] png_data = File.Exists(scenario.filename) ? File.ReadAllBytes(scenario.filename) : null;
			if(png_data==null)
			{
				Debug.LogError("Cannot load file: "+scenario.filename);
				Process.SetState(previousState); 
				return;
			}
			texture2D.LoadImage(png_data);
		}

		rawImage_sheet.texture = texture2D;

		currentDot = null;
		moveAll = false;

		mainCamera = Game.instance.mainCameraGUI;

		rawImage_sheet.transform.localRotation = Quaternion.identity;
		// Portrait images get a 576x768 display, landscape and square ones 1024x768; Rotating
		// swaps between these two sizes.
		if(texture2D.height>texture2D.width)
			rawImage_sheet.rectTransform.sizeDelta = new Vector2(576,768);
		else
			rawImage_sheet.rectTransform.sizeDelta = new Vector2(1024,768);
		
		UpdateCorner();

		GameFlowService.instance.HideStats();

		// cache buttons rects
		rectButtonRight = StateDraw.GetScreenRect(buttonRight);
		rectButtonLeft = StateDraw.GetScreenRect(buttonLeft);
		rectButtonOK = StateDraw.GetScreenRect(buttonOK);
		rectButtonBack = StateDraw.GetScreenRect(buttonBack);



		if(debug) Debug.Log("Init Done");
	}

	public void Update()
	{
		// While a crop is pending, all input is ignored. Starting from 4, DoCrop runs on the
		// fourth Update, so the hidden buttons and the wait view get drawn first.
		if(cropRequest>0)
		{
			cropRequest--;
			if(cropRequest<1)
				DoCrop();
		}
		else
		{

		if(Input.GetButtonDown("Cancel"))
			Close();

		// update rotation 
		Rotating();

		imageSquare.SetActive(squareMode);
		imageNSquare.SetActive(!squareMode);

		// Only a single touch edits the frame; any other count ends the drag below.
		if(InputInterface.touchCount()==1)
		{
			if(debug) Debug.Log("Touching "+ InputInterface.position());
			mousePos = InputInterface.position();
			Vector2 v2 = new Vector2  ( mousePos.x  , mousePos.y  );
	
			// Screen delta is turned into a world delta through the camera. wvd is previous minus
			// current, so -wvd is the finger's world movement.
			if(moveAll)
			{
				Vector3 delta =  InputInterface.deltaPosition();
				Vector2 vd1 = new Vector2  ( mousePos.x - delta.x ,  mousePos.y- delta.y );
				Vector2 wvd = mainCamera.ScreenToWorldPoint (vd1) - mainCamera.ScreenToWorldPoint (v2) ;

				foreach(RectTransform r in dots)
					r.transform.Translate(-wvd);
				UpdateCorner();
			}
			else if( currentDot==null) // find new dot
			{
				// Returning here also skips dot selection for this frame, so a touch on a button
				// leaves the frame untouched.
				if( rectButtonRight.Contains(v2)
				||  rectButtonLeft.Contains(v2)
				|| rectButtonBack.Contains(v2)
				|| rectButtonOK.Contains(v2)) 
					return;

				float dist = float.MaxValue;
				foreach(RectTransform r in dots)
				{
					float d = Vector2.Distance(v2,mainCamera.WorldToScreenPoint(r.position));
					if(d<dist)
					{
						dist = d;
						currentDot = r;
					}
				}
				
				// The nearest dot must lie within a tenth of the screen width (108 px on a
				// 1080-wide screen), otherwise the touch drags the whole frame.
				if(dist>(float)Screen.width/(10f))
				{
					moveAll = true;
					currentDot=null;
				}
				else
				{
					moveAll = false;
				}
			}
			else if(InputInterface.deltaPosition().magnitude>0.0f)
			{
				// The dot index is read from the name after its first four characters; a name
				// without a number there makes Parse throw.
				string nb = currentDot.name.Substring(4);
				int n = Int32.Parse(nb);
				bool corner = (n %2 ) == 0 ;
				if(corner)
				{
					Vector3 delta =  InputInterface.deltaPosition();

					Vector2 vd1 = new Vector2  ( mousePos.x - delta.x , mousePos.y- delta.y );
					Vector2 vd2 = new Vector2  ( mousePos.x , mousePos.y );

					Vector2 wvd = mainCamera.ScreenToWorldPoint (vd1) - mainCamera.ScreenToWorldPoint (vd2) ;

					currentDot.transform.Translate(-wvd);
					LockEdges(n);

					// Square mode keeps the frame an axis-aligned rectangle. For n=2, t=1: dot 4
					// takes dot 2's x and dot 0 takes its y. For n=0, t=-1: dot 6 takes its x and
					// dot 2 its y.
					if(squareMode)
					{
						int t = (n==2 || n==6) ? 1 : -1;
						RectTransform r1 = dots[(n+dots.Length+2*t)%dots.Length];
						r1.position = new Vector3(currentDot.position.x,r1.position.y);
						
						RectTransform r2 = dots[(n+dots.Length-2*t)%dots.Length];
						r2.position = new Vector3(r2.position.x,currentDot.position.y);
					}

					UpdateCorner();
				
				}
				else
				{
					Vector3 delta =  InputInterface.deltaPosition();

					Vector2 vd1 = new Vector2  ( mousePos.x - delta.x , mousePos.y- delta.y );
					Vector2 vd2 = new Vector2  ( mousePos.x , mousePos.y );

					Vector2 wvd = mainCamera.ScreenToWorldPoint (vd1) - mainCamera.ScreenToWorldPoint (vd2) ;

					// v points from the opposite midpoint to the dragged one. Adding dots.Length
					// before % keeps indices non-negative, since C# % keeps the sign.
					Vector2 v=(currentDot.position-dots[(n+dots.Length+4)%(dots.Length)].position );

					// d is the stretch factor along v: 1 plus the movement projected on v over v's
					// length. With v 100 units up and a 10-unit upward drag, d = 1.1.
					float d = Vector2.Dot(v-wvd,v)/v.sqrMagnitude;

					// Each adjacent corner is scaled by d away from the corner across from it. For
					// n=1, dot 0 moves along the 0-6 side and dot 2 along the 2-4 side.
					Vector3 v3=dots[(n-1+dots.Length)%dots.Length].position - dots[(n-3+dots.Length)%(dots.Length)].position;
 
					dots[(n+dots.Length-1)%dots.Length].position = v3*d +dots[(n+dots.Length-3)%(dots.Length)].position;

					Vector3 v4=dots[(n+1)%dots.Length].position - dots[(n+3)%(dots.Length)].position;
 
					dots[(n+1)%dots.Length].position = v4*d +dots[(n+3)%(dots.Length)].position;
 
					// Only even indices are handled in LockEdges, so these calls clamp the two
					// corners just moved.
					LockEdges((n+1)%dots.Length);
					LockEdges((n-1)%dots.Length);
					UpdateCorner();
			
				}
			}
		}
		else
		{
			// Releasing ends any drag and clears the highlight by redrawing.
			moveAll=false;
			if(currentDot!=null)
			{
				currentDot=null;
				UpdateCorner();
			}
		}
		}
	}
	/// <summary>
	/// Keeps corner nb at least 128 local units left, right, above or below the corners on the far
	/// side. For example, dot 0's x stays at most min(x2,x4)-128 and its y at least max(y4,y6)+128.
	/// Odd indices are ignored.
	/// </summary>
	void LockEdges(int nb)
	{
		float edgeSize = CROPPER_SIZE/4;
		switch(nb)
		{
		case 0:
			if(dots[0].localPosition.x>Mathf.Min(dots[2].localPosition.x,dots[4].localPosition.x)-edgeSize)
				dots[0].localPosition = new Vector3(Mathf.Min(dots[2].localPosition.x,dots[4].localPosition.x)-edgeSize,dots[0].localPosition.y,0);
			if(dots[0].localPosition.y<Mathf.Max(dots[4].localPosition.y,dots[6].localPosition.y)+edgeSize)
				dots[0].localPosition = new Vector3(dots[0].localPosition.x,Mathf.Max(dots[4].localPosition.y,dots[6].localPosition.y)+edgeSize,0);
			break;
		case 2:
			if(dots[2].localPosition.x<Mathf.Max(dots[0].localPosition.x,dots[6].localPosition.x)+edgeSize)
				dots[2].localPosition = new Vector3(Mathf.Max(dots[0].localPosition.x,dots[6].localPosition.x)+edgeSize,dots[2].localPosition.y,0);
			if(dots[2].localPosition.y<Mathf.Max(dots[4].localPosition.y,dots[6].localPosition.y)+edgeSize)
				dots[2].localPosition = new Vector3(dots[2].localPosition.x,Mathf.Max(dots[4].localPosition.y,dots[6].localPosition.y)+edgeSize,0);
			break;
		case 4:
			if(dots[4].localPosition.x<Mathf.Max(dots[0].localPosition.x,dots[6].localPosition.x)+edgeSize)
				dots[4].localPosition = new Vector3(Mathf.Max(dots[0].localPosition.x,dots[6].localPosition.x)+edgeSize,dots[4].localPosition.y,0);
			if(dots[4].localPosition.y>Mathf.Min(dots[0].localPosition.y,dots[2].localPosition.y)-edgeSize)
				dots[4].localPosition = new Vector3(dots[4].localPosition.x,Mathf.Min(dots[0].localPosition.y,dots[2].localPosition.y)-edgeSize,0);
			break;
		case 6:
			if(dots[6].localPosition.x>Mathf.Min(dots[2].localPosition.x,dots[4].localPosition.x)-edgeSize)
				dots[6].localPosition = new Vector3(Mathf.Min(dots[2].localPosition.x,dots[4].localPosition.x)-edgeSize,dots[6].localPosition.y,0);
			if(dots[6].localPosition.y>Mathf.Min(dots[0].localPosition.y,dots[2].localPosition.y)-edgeSize)
				dots[6].localPosition = new Vector3(dots[6].localPosition.x,Mathf.Min(dots[0].localPosition.y,dots[2].localPosition.y)-edgeSize,0);
			break;
		}
	}
	void UpdateCorner()
	{
		// corner
		float edgeSize = CROPPER_SIZE/4;
		// Bounds of the displayed image in the same space as the dots' anchored positions; DoCrop
		// builds the same rect to convert dots into image fractions.
		Rect r= new Rect(	rawImage_sheet.rectTransform.offsetMin,
							rawImage_sheet.rectTransform.sizeDelta);
		const float m = 0; 

		// The first pass keeps each corner inside the image. The second keeps it at least 128
		// units from the image's far sides, so a corner can never sit in the opposite quarter of
		// the rect.
		if(dots.Length==8)
		{
			// be sure to be in the rect
			dots[0].anchoredPosition3D = new Vector2(Mathf.Max(dots[0].anchoredPosition.x,r.xMin+m),Mathf.Min(dots[0].anchoredPosition.y,r.yMax-m));
			dots[2].anchoredPosition3D = new Vector2(Mathf.Min(dots[2].anchoredPosition.x,r.xMax-m),Mathf.Min(dots[2].anchoredPosition.y,r.yMax-m));
			dots[4].anchoredPosition3D = new Vector2(Mathf.Min(dots[4].anchoredPosition.x,r.xMax-m),Mathf.Max(dots[4].anchoredPosition.y,r.yMin+m));
			dots[6].anchoredPosition3D = new Vector2(Mathf.Max(dots[6].anchoredPosition.x,r.xMin+m),Mathf.Max(dots[6].anchoredPosition.y,r.yMin+m));

			// be sure they are in the rect+- the margin
			dots[0].anchoredPosition3D = new Vector2(Mathf.Min(dots[0].anchoredPosition.x,r.xMax-edgeSize),Mathf.Max(dots[0].anchoredPosition.y,r.yMin+edgeSize));
			dots[2].anchoredPosition3D = new Vector2(Mathf.Max(dots[2].anchoredPosition.x,r.xMin+edgeSize),Mathf.Max(dots[2].anchoredPosition.y,r.yMin+edgeSize));
			dots[4].anchoredPosition3D = new Vector2(Mathf.Max(dots[4].anchoredPosition.x,r.xMin+edgeSize),Mathf.Min(dots[4].anchoredPosition.y,r.yMax-edgeSize));
			dots[6].anchoredPosition3D = new Vector2(Mathf.Min(dots[6].anchoredPosition.x,r.xMax-edgeSize),Mathf.Min(dots[6].anchoredPosition.y,r.yMax-edgeSize));


			// Midpoints are always recomputed from the corners, so only corners carry independent
			// positions.
			dots[1].anchoredPosition3D = (dots[0].anchoredPosition+dots[2].anchoredPosition)/2;
			dots[3].anchoredPosition3D = (dots[2].anchoredPosition+dots[4].anchoredPosition)/2;
			dots[5].anchoredPosition3D = (dots[4].anchoredPosition+dots[6].anchoredPosition)/2;
			dots[7].anchoredPosition3D = (dots[6].anchoredPosition+dots[0].anchoredPosition)/2;
		}

		foreach(RectTransform r1 in dots)
			if(currentDot==r1)
				r1.gameObject.GetComponent<Image>().color = Game.instance.PW_Green;
			else
				r1.gameObject.GetComponent<Image>().color = Color.white;

		// lines squares
		if(lines != null)	
			for(int i=0;i<lines.Length;i++)
			{
				// Line i joins corner 2i to corner 2i+2, wrapping to dot 0; this needs at most
				// four lines. The vector points back from the next corner, so the 180 added below
				// turns the bar toward it.
				Vector3 side = dots[2*i].anchoredPosition-dots[(2*i+2)%dots.Length].anchoredPosition;
				lines[i].sizeDelta = new Vector2(side.magnitude,6);
				lines[i].pivot = new Vector2(0,0.5f);

				lines[i].localPosition = dots[2*i].localPosition;
				float angle = Mathf.Atan2(side.y,side.x)*Mathf.Rad2Deg;
				lines[i].localRotation = Quaternion.Euler(0,0,angle+180);
			}
	}

	public override void Exit(){}

	/// <summary>
	/// Leaves for the previous state and passes the scenario back unchanged.
	/// </summary>
	public void Close()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Process.SetState(previousState,scenario);
	}

	/// <summary>
	/// Turning square mode on snaps the frame to a rectangle with dot 2 as top-right and dot 6 as
	/// bottom-left. Dots 0 and 4 take their coordinates from those two.
	/// </summary>
	public void OnClickSquare()
	{
		squareMode = !squareMode;
		if(squareMode)
		{
			int n = 2;
			// A local that shadows the field, so the touch selection is not changed.
			RectTransform currentDot = dots[n];
			int t = (n==2 || n==6) ? 1 : -1;
			RectTransform r1 = dots[(n+dots.Length+2*t)%dots.Length];
			r1.position = new Vector3(currentDot.position.x,r1.position.y);
			
			RectTransform r2 = dots[(n+dots.Length-2*t)%dots.Length];
			r2.position = new Vector3(r2.position.x,currentDot.position.y);


			n = 6;
			currentDot = dots[n];
			t = (n==2 || n==6) ? 1 : -1;
			r1 = dots[(n+dots.Length+2*t)%dots.Length];
			r1.position = new Vector3(currentDot.position.x,r1.position.y);
			
			r2 = dots[(n+dots.Length-2*t)%dots.Length];
			r2.position = new Vector3(r2.position.x,currentDot.position.y);

			UpdateCorner();
		}
	}

	/// <summary>
	/// Buttons hidden here are only shown again by Init.
	/// </summary>
	public void OnClickCrop()
	{
		buttonRight.gameObject.SetActive(false);
		buttonLeft.gameObject.SetActive(false);
		buttonOK.gameObject.SetActive(false);
		buttonBack.gameObject.SetActive(false);

		Game.instance.waitView.SetActive(true);
		// refresh gui
		cropRequest = 4;
	}

	/// <summary>
	/// Crops the texture and push back to the building process
	/// </summary>
	/// <seealso cref="https://answers.unity.com/questions/1151712/how-to-crop-texture-using-rawimage.html"/>
	public void DoCrop()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);


		Rect r= new Rect(	rawImage_sheet.rectTransform.offsetMin,
							rawImage_sheet.rectTransform.sizeDelta);

		// Corners become fractions of the image rect, with y flipped so 0 is the top. A dot at the
		// rect's top-left corner gives (0,0).
		Vector2 pointTL = new Vector2( (dots[0].anchoredPosition.x-r.x)			 		/ r.width,
								1f-	(dots[0].anchoredPosition.y-r.y)			 		/ r.height);
		Vector2 pointTR = new Vector2( (dots[2].anchoredPosition.x-r.x)			 		/ r.width,
								1f-	(dots[2].anchoredPosition.y-r.y)		 			/ r.height);
		Vector2 pointMR = new Vector2( (dots[4].anchoredPosition.x-r.x)			 		/ r.width,
								1f-	(dots[4].anchoredPosition.y-r.y)			 		/ r.height);
		Vector2 pointML = new Vector2( (dots[6].anchoredPosition.x-r.x)			 		/ r.width,
								1f-	(dots[6].anchoredPosition.y-r.y)			 		/ r.height);

		// Left and right sides of the frame as vectors from the top corners to the bottom corners.
		Vector2 T = pointML-pointTL;
		Vector2 B = pointMR-pointTR;

		Color32[] texture2DPixels = texture2D.GetPixels32();	
		int width=1024;
		int height=1024;

		Color32[] pix = new Color32[width * height];
		for (int i = 0; i < width; i++)
			for (int j = 0; j < height; j++)
		{
			// x runs down both sides and y across between them. At i=0, j=0 this gives p =
			// pointTL; at the far end it nears the bottom-right corner.
			float y=(float)i/(float)width;
			float x=(float)j/(float)height;
			Vector2 L = x*T+pointTL;
			Vector2 R = x*B+pointTR;
			Vector2 p = (R-L)*y+L;
			// Fractions map back to texture pixels, flipping y again because texture rows count
			// from the bottom.
			int xx=(int)(p.x*texture2D.width);
			int yy=(int)((1-p.y)*texture2D.height);
			// Samples falling outside the source keep the array default, a transparent black
			// pixel.
			if(xx>=0 && yy>=0 && xx<texture2D.width && yy<texture2D.height)
				pix[i+(height-j-1)*width] = texture2DPixels[xx+yy*texture2D.width];
		}


		// The 1024x1024 result is reduced to CROPPER_SIZE by averaging.
		texture2D.Resize (width, height);  
		texture2D.SetPixels32 (pix);  
		texture2D.Apply ();

		Texture2D fullTexture = texture2D;
		texture2D =TextureScale2.ResizeTexture(texture2D,TextureScale2.ImageFilterMode.Average,CROPPER_SIZE,CROPPER_SIZE);
		Destroy(fullTexture);

		scenario.filename = Path.ChangeExtension(scenario.filename, null)+"_crop.png";

		BinaryWriter writer = new BinaryWriter(new FileStream (scenario.filename, FileMode.Create));
		writer.Write(texture2D.EncodeToPNG());
		writer.Close();

		// send message to my server
		if(Game.instance.gameData.user.role == USER_ROLE.GUEST || Game.instance.gameData.user.year==2000 || UnityAdsInterface.skipVideoCost==3)
			Game.instance.StartCoroutine(UploadFile.UploadFileCo(scenario.filename,Game.instance.gameData.user.ID));

		// As a background, the crop goes onto the page and the flow returns to setup with the
		// level. Otherwise the scenario continues to processing with the new filename.
		if(scenario.status==Scenario.STATUS.BACKSCREEN)
		{
			scenario.page.backscreenUrl = scenario.filename;
			scenario.page.backscreenType = PW_Page.BACKSCREEN_TYPE._CUSTOM;
			scenario.page.backscreenColor = PW_Color.white;
			scenario.page.SetBackscreen(texture2D);
			scenario.status = Scenario.STATUS.NONE;
			Process.SetState(typeof(StateBuildSetup),scenario.level);
		}
		else
			Process.SetState(typeof(StateBuildCompute),scenario);
	}

	void OnGUI()
	{

	}

	/// <summary>
	/// A request made during a running rotation is ignored.
	/// </summary>
	public void Rotate(bool right)
	{
		if(rotating==0)
		{
			rotating = right?-1:1;
			rotatingTime = Time.time;
		}
	}

	public void Rotating()
	{
		if(rotating!=0 && texture2D!=null)
		{
			// At 180 degrees per second for about half a second, this makes a quarter turn.
			rawImage_sheet.transform.Rotate(Vector3.forward , Time.deltaTime*180*rotating);

			// The display shape is read every frame; the lerp keeps it portrait or landscape
			// throughout, so this matches the starting shape.
			bool small = rawImage_sheet.rectTransform.sizeDelta.x<rawImage_sheet.rectTransform.sizeDelta.y  ;

			if(small)
				rawImage_sheet.rectTransform.sizeDelta = new Vector2(	Mathf.Lerp(576,768,2*(Time.time - rotatingTime)),
																		Mathf.Lerp(768,1024,2*(Time.time - rotatingTime)));
			else
				rawImage_sheet.rectTransform.sizeDelta = new Vector2(	Mathf.Lerp(1024,768, 2*(Time.time - rotatingTime)),
																		Mathf.Lerp(768,576, 2*(Time.time - rotatingTime)));
			
			// After half a second the turn is baked into the pixels and the transform is reset, so
			// DoCrop always samples an unrotated texture.
			if(Time.time  - rotatingTime > 0.49f)
			{
				Color32[] texture2DPixels = texture2D.GetPixels32();	
				int width=texture2D.width;
				int height=texture2D.height;
				Color32[] pix = new Color32[width * height];
				for (int j = 0; j < width; j++)
					for (int i = 0; i < height; i++)
					{
						// Left (rotating>0) maps source pixel (x,y) to (height-1-y, x); right maps
						// it to (y, width-1-x). Both fill a height-by-width array: in a 4x2 image,
						// a left turn moves (3,0) to (1,3).
						if(rotating>0)
							pix[j*height+height-i-1] = texture2DPixels[j+i*width];
						else
							pix[i+(width-j-1)*height] = texture2DPixels[j+i*width];
					}

				rawImage_sheet.transform.localRotation = Quaternion.Euler(0,0,90*rotating);

				if(!small)
					rawImage_sheet.rectTransform.sizeDelta = new Vector2(576,768);
				else
					rawImage_sheet.rectTransform.sizeDelta = new Vector2(1024,768);
				

				texture2D.Resize (height, width);  
				texture2D.SetPixels32 (pix);  
				texture2D.Apply ();

				rawImage_sheet.transform.localRotation = Quaternion.identity;
				rotating = 0;
				UpdateCorner();
			}
		}
	}
}
