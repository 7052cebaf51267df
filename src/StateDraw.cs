/*
 * Provides a finger-painting editor over a level page image. Init takes the Scenario from extra
 * and creates a level and page if they are missing. It then loads the page's cached image, or a
 * shared drawing file for a new page, into a texture, or starts from a 512x512 white sheet. In
 * move mode, Update pans and pinch-zooms the sheet; otherwise it maps the pointer into texture
 * pixels and draws thick line segments between successive positions, taking a pixel snapshot on
 * each press for undo. FixedUpdate uploads pending pixel changes. Save writes the texture as a
 * PNG, and compute hands that file to StateBuildCompute through scenario.filename.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StateDraw : StateProcess
{
    const bool debug = false;

    /// <summary>
    /// SetColor maps each value to a brush colour and a highlighted button; MOVE switches Update to
    /// pan and zoom.
    /// </summary>
    public enum BRUSH_TYPE
    {
        BLUE = 0,
        RED,
        GREEN,
        BLACK,
        WHITE,
        MOVE,
        COUNT
    }

    BRUSH_TYPE colorType;

    /// <summary>
    /// Full copy of the texture's pixels, taken when a stroke begins.
    /// </summary>
    class UndoDesc
    {
        public Color32[] buffer;
    }
    /// <summary>
    /// Finished snapshots, oldest first, kept to four by Update.
    /// </summary>
    List<UndoDesc> undoList;
    /// <summary>
    /// Snapshot of the stroke in progress; it moves into undoList once the pointer is released.
    /// </summary>
    UndoDesc currentUndo;

    public RawImage rawImage_sheet;
    Texture2D texture2D;
    public GameObject gameObject_dialogClear;
    public GameObject gameObject_dialogCompute;
    public GameObject gameObject_dialogSave;
    public GameObject gameObject_buttonUndo;
    public GameObject gameObject_zoomIn;
    public GameObject gameObject_zoomOut;

    public RectTransform rectTransform_brush;

    public RectTransform[] gameObjects_exclude;
    /// <summary>
    /// Screen rectangles computed once in Init from gameObjects_exclude; a stroke cannot start
    /// inside any of them.
    /// </summary>
    Rect[] gameObjects_excludeRect;

    public Text text_clear;
    public Text text_compute;
    public Text text_save;
    Color32[] buffer;
    Scenario scenario;
    int width;
    int height;

    public GameObject sheet;
    /// <summary>
    /// Screen rectangle of the sheet, recomputed after every pan or zoom so pointer positions map
    /// to the right texture pixels.
    /// </summary>
    Rect sheetRect;

    /// <summary>
    /// Half-width in texture pixels of the brush stamp; its half-height is size*5/3.
    /// </summary>
    int size = 5;
    public Slider sizeSlider;
    public Text textSlider;
    public GameObject sliderDialog;
    /// <summary>
    /// Set when a tap closes the size slider, so the rest of that press neither draws nor pans;
    /// cleared on release.
    /// </summary>
    bool sliderSizeCloseRequest = false;

    Color color;

    public Transform buttonRed;
    public Transform buttonBlue;
    public Transform buttonBlack;
    public Transform buttonGreen;
    public Transform buttonWhite;
    public Transform buttonMove;
    public Transform selection;

    /// <summary>
    /// Orders vectors by z minus y in ascending order, scaled by 1000 and truncated, so differences
    /// under 0.001 compare as equal.
    /// </summary>
    public class CompareColorZ : IComparer<Vector3>
    {
        public int Compare(Vector3 x, Vector3 y)
        {
            return (int)(((x.z - x.y) * 1000.0f) - ((y.z - y.y) * 1000.0f));
        }
    }


    /// <summary>
    /// True until the first segment of a stroke is drawn; only that segment fills its starting
    /// stamp.
    /// </summary>
    bool beginLine = true;
    /// <summary>
    /// Set when pixels change, so FixedUpdate uploads the texture once instead of after every
    /// segment.
    /// </summary>
    bool needChange;

    /// <summary>
    /// Previous pointer position in texture pixels; prev_x of -1 means no stroke or drag is in
    /// progress.
    /// </summary>
    int prev_x;
    int prev_y;

    /// <summary>
    /// Image read in Init and written by Save.
    /// </summary>
    string filename;
    /// <summary>
    /// True when Init had to create the page; Close then removes the page again.
    /// </summary>
    bool newPageCreated = false;

    Rect rectButtonRed;

    public override void Init()
    {
        scenario = extra as Scenario;
        newPageCreated = false;

        sliderDialog.SetActive(false);
        sizeSlider.value = size;

        // Check consistancy
        if (scenario.level == null)
        {
            scenario.level = new PW_Level(LIST_LEVEL_TYPE.LOCAL);
        }
        if (scenario.page == null)
        {
            scenario.page = scenario.level.NewPage();
            newPageCreated = true;
        }

        // Null entries are skipped without advancing i, so trailing slots keep a default zero-size
        // rectangle.
        gameObjects_excludeRect = new Rect[gameObjects_exclude.Length];
        int i = 0;
        foreach (RectTransform rectTransform in gameObjects_exclude)
        {
            if (rectTransform == null)
            {
                continue;
            }
            gameObjects_excludeRect[i++] = GetScreenRect(rectTransform);
        }

        gameObject_dialogClear.SetActive(false);
        gameObject_dialogCompute.SetActive(false);
        gameObject_dialogSave.SetActive(false);

        // A new page draws into drawing.png under Game.instance.path; an existing page edits its
        // cached image file.
        if ( newPageCreated )
        {
            filename = Game.instance.path + "drawing.png";
        }
        else
        {
            filename = scenario.page.GetImageCacheFilename();
        }

        if (File.Exists(filename))
        {
            // The 4x4 size is only a starting value; LoadImage resizes the texture to the file's
            // dimensions.
            texture2D = new Texture2D(4, 4);
            byte[] b = System.IO.File.ReadAllBytes(filename);
            texture2D.LoadImage(b);
            width = texture2D.width;
            height = texture2D.height;
            buffer = texture2D.GetPixels32();
            // The eraser colour comes from the loaded image's brightest pixels; a new blank sheet
            // keeps pure white.
            whitestColor = GetWhitestPoint_MeanV(buffer, width, height).GetColor();
        }
        else
        {
            texture2D = new Texture2D(512, 512);
            width = 512;
            height = 512;
            buffer = new Color32[width * height];
            for (int k = 0; k < width * height; k++)
			{
				buffer[k] = new Color32(255, 255, 255, 255);
			}
			texture2D.SetPixels32(buffer);
			texture2D.Apply();
		}

        rawImage_sheet.texture = texture2D;

        sliderSizeCloseRequest = false;
        gameObject_zoomIn.SetActive(false);
        gameObject_zoomOut.SetActive(false);
        // Resets pan and zoom before measuring the sheet's screen rectangle, which the pointer
        // mapping depends on.
        sheet.transform.localScale = Vector3.one;
        sheet.transform.localPosition = Vector3.zero;
        sheetRect = GetScreenRect(sheet.GetComponent<RectTransform>());

        // Starts with the black brush; SetColor also moves the selection marker.
        SetColor(BRUSH_TYPE.BLACK);

        GameFlowService.instance.HideStats();

        undoList = new List<UndoDesc>();
        currentUndo = null;
    }

    /// <summary>
    /// Returns a rectangle's screen bounds with y at its bottom edge, in the same screen
    /// coordinates as the pointer position.
    /// </summary>
    public static Rect GetScreenRect(RectTransform rectTransform )
    {
        Vector3[] v = new Vector3[4];
        Vector3[] newPos = new Vector3[2];

        rectTransform.GetWorldCorners(v);
        // Corner 1 is top-left and corner 3 is bottom-right; a camera is passed unless the canvas
        // renders as an overlay.
        if (Game.instance.canvas.renderMode == RenderMode.ScreenSpaceCamera || Game.instance.canvas.renderMode == RenderMode.WorldSpace)
        {
            newPos[0] = RectTransformUtility.WorldToScreenPoint(Game.instance.canvas.worldCamera, v[1]);
            newPos[1] = RectTransformUtility.WorldToScreenPoint(Game.instance.canvas.worldCamera, v[3]);
        }
        else
        {
            newPos[0] = RectTransformUtility.WorldToScreenPoint(null, v[1]);//Assumes Canvas not screenspace camera
            newPos[1] = RectTransformUtility.WorldToScreenPoint(null, v[3]);
        }

        // Top-left to bottom-right gives a negative height, so its absolute value is taken and y
        // is moved down by it. For example, corners (10,300) and (110,100) give x 10, y 100, width
        // 100, height 200.
        Rect rect = new Rect((Vector2)newPos[0], (Vector2)(newPos[1]-newPos[0]));
        rect.height = Mathf.Abs(rect.height);
        rect.y -= rect.height;
        return rect;
    }

	public void Update()
    {
        if (Input.GetButtonDown("Cancel"))
        {
            Close();
        }

        // Once the pointer is released, the stroke's snapshot joins the undo list, and the oldest
        // entry is dropped beyond four.
        if (currentUndo != null && !InputInterface.Clic())
        {
            undoList.Add(currentUndo);
            currentUndo = null;
            if (undoList.Count > 4)
            {
                undoList.RemoveAt(0);
            }
        }
        gameObject_buttonUndo.SetActive(undoList.Count > 0);

        if (colorType == BRUSH_TYPE.MOVE)
        {
            // The zoom buttons show only while the scale can still move within the range 1 to 8.
            gameObject_zoomOut.SetActive(sheet.transform.localScale.x > 1);
            gameObject_zoomIn.SetActive(sheet.transform.localScale.x < 8);

            // Pinch zoom scales by the ratio of finger distances between frames; for example, 150
            // after 100 multiplies the scale by 1.5. The first two-finger frame only records the
            // distance.
            if (InputInterface.touchCount() == 2)
            {
                float distance = InputInterface.DistanceTwoPoints();
                if (distance > 0)
                {
                    if (previousDistance > 0)
                    {
                        sheet.transform.localScale *= distance / previousDistance;
                        sheetRect = GetScreenRect(sheet.GetComponent<RectTransform>());
                    }
                    // Zooming out below 1 also recentres the sheet; 8 is the upper cap.
                    if (sheet.transform.localScale.x < 1)
                    {
                        sheet.transform.localScale = Vector3.one;
                        sheet.transform.localPosition = Vector3.zero;
                    }
                    if (sheet.transform.localScale.x > 8)
                    {
                        sheet.transform.localScale = Vector3.one * 8;
                    }
                    previousDistance = distance;
                }
                else
                {
                    previousDistance = -1;
                }
            }
            else
            {
                previousDistance = -1;
            }
            // move the sheet
            if (InputInterface.Clic())
            {
                // A press while the size slider is open, or during the press that closed it, does
                // nothing else; a press outside the slider closes it.
                if ( sliderDialog.activeInHierarchy || sliderSizeCloseRequest)
                {
                    if (!GetScreenRect(sliderDialog.GetComponent<RectTransform>()).Contains(InputInterface.position()))
                    {
                        sliderDialog.SetActive(false);
                        sliderSizeCloseRequest = true;
                    }
                    return;
                }

                // Pans by the world-space distance the pointer moved this frame, skipping the
                // first frame of a drag.
                if (prev_x != -1)
                {
                    Vector3 v0 = Game.instance.mainCameraGUI.ScreenToWorldPoint(InputInterface.position() - InputInterface.deltaPosition());
                    Vector3 v1 = Game.instance.mainCameraGUI.ScreenToWorldPoint(InputInterface.position());

                    Vector3 offset = v0 - v1;
                    sheet.transform.Translate(-offset);
                    sheetRect = GetScreenRect(sheet.GetComponent<RectTransform>());
                }
                prev_x = (int)InputInterface.position().x;
                prev_y = (int)InputInterface.position().y;
            }
            else
            {
                sliderSizeCloseRequest = false;
                beginLine = true;
                prev_x = -1;
            }

            return;
        }

        // Leaving move mode forgets any pinch, so a later return starts fresh.
        previousDistance = -1;
        gameObject_zoomIn.SetActive(false);
        gameObject_zoomOut.SetActive(false);
        if (InputInterface.Clic())
        {
            if (sliderDialog.activeInHierarchy || sliderSizeCloseRequest)
            {
                if (!GetScreenRect(sliderDialog.GetComponent<RectTransform>()).Contains(InputInterface.position()))
                {
                    sliderDialog.SetActive(false);
                    sliderSizeCloseRequest = true;
                }
                return;
            }

            // Any open confirmation dialog blocks drawing.
            if (gameObject_dialogClear.activeInHierarchy || gameObject_dialogCompute.activeInHierarchy || gameObject_dialogSave.activeInHierarchy)
            {
                return;
            }

            bool exclude = false;

            // Must not exclude if line is in progress
            if (prev_x == -1)
            {
                // The exclude test runs only at the start of a stroke, so a line begun on the
                // sheet may continue over excluded areas.
                foreach (Rect gameObjectRect in gameObjects_excludeRect)
                {
                    if (gameObjectRect.Contains(InputInterface.position()))
                    {
                        // exclude
                        exclude = true;
                        break;
                    }
                }
            }

            if (!exclude)
            {
                // The snapshot is taken only on the press frame, before any pixel of the stroke
                // changes.
                if (InputInterface.ClicDown())
                {
                    currentUndo = new UndoDesc();
                    currentUndo.buffer = texture2D.GetPixels32();
                }

                Vector3 v = InputInterface.position();

                rectTransform_brush.position = v;
                // The brush cursor scales with size; size 5 gives 0.5.
                rectTransform_brush.localScale = new Vector3(size / 10.0f, size / 10.0f, 1.0f);

                Vector2 v2;
                // Maps the screen position into texture pixels relative to the current sheet
                // rectangle; for example, with sheetRect x 100, width 400 and a 512-wide texture,
                // pointer x 300 gives 256.
                v2.x = ((v.x - sheetRect.x) / sheetRect.width) * texture2D.width;
                v2.y = ((v.y - sheetRect.y) / sheetRect.height) * texture2D.height;

                int x = (int)v2.x;
                int y = (int)v2.y;
                // The first frame of a stroke only records the point; drawing starts on the second
                // frame.
                if (prev_x != -1)
                {
                    DrawLine(x, y, prev_x, prev_y, beginLine);
                    needChange = true;
                    beginLine = false;
                }

                prev_x = x;
                prev_y = y;
            }
            else
            {
                // Parks the cursor off screen and ends the stroke.
                rectTransform_brush.position = new Vector3(-100, 0, 0);
                beginLine = true;
                prev_x = -1;
            }
        }
        else
        {
            sliderSizeCloseRequest = false;
            rectTransform_brush.position = new Vector3(-100, 0, 0);
            beginLine = true;
            prev_x = -1;
        }
    }

    /// <summary>
    /// Paints a rectangle 2*size wide and about 2*size*5/3 tall, centred on the point and clipped
    /// to the texture; it is filled when fill is true, otherwise only its border is drawn. Along a
    /// line, consecutive borders one pixel apart sweep over the band between them.
    /// </summary>
    private void DrawPointInLine(int x0, int y0, Color color, bool fill )
    {
        int demi = size;
        // For example, size 5 gives half-height 8, since 25/3 truncates to 8.
        int h = (demi*5)/3;

        if (fill)
        {
            for (int k = Mathf.Max(0, x0 - demi); k < Mathf.Min(texture2D.width, x0 + demi); k++)
            {
                for (int j = Mathf.Max(0, y0 - h); j < Mathf.Min(texture2D.height, y0 + h); j++)
                {
                    texture2D.SetPixel(k, j, color);
                }
            }
        }
        else
        {
            for (int k = Mathf.Max(0, x0 - demi); k < Mathf.Min(texture2D.width, x0 + demi); k++)
            {
                if ((y0 - h) >= 0 && (y0 - h) < texture2D.height)
                {
                    texture2D.SetPixel(k, y0 - h, color);
                }
                if ((y0 + h) >= 0 && (y0 + h) < texture2D.height)
                {
                    texture2D.SetPixel(k, y0 + h, color);
                }
            }
            // Runs through y0+h inclusive, so the right-hand corners, which the horizontal loop's
            // exclusive bound misses, are painted.
            for (int k = Mathf.Max(0, y0 - h); k < Mathf.Min(texture2D.height, y0 + h+1); k++)
            {
                if ((x0 - demi) >= 0 && (x0 - demi) < texture2D.width)
                {
                    texture2D.SetPixel(x0 - demi, k, color);
                }
                if ((x0 + demi) >= 0 && (x0 + demi) < texture2D.width)
                {
                    texture2D.SetPixel(x0 + demi, k, color);
                }
            }
        }
    }

    /// <summary>
    /// Steps from (x0,y0) toward (x1,y1) along the major axis, using doubled deltas so the error
    /// stays whole, and stamps at each step. It stops one pixel short of (x1,y1), the previous
    /// pointer position, which was already stamped as the start of the previous segment.
    /// </summary>
    private void DrawLine(int x0, int y0, int x1, int y1, bool fill)
    {
        // Drtermine quel sont les coordonnes du point de d
        int dy = y1 - y0; // y max - y current
        int dx = x1 - x0; // x max - x current
        int stepy, stepx;
        if (dy < 0) { dy = -dy; stepy = -1; } else { stepy = 1; }
        if (dx < 0) { dx = -dx; stepx = -1; } else { stepx = 1; }
        dy <<= 1; // multiply by 2
        dx <<= 1; // multiply by 2

        float err = 0;

        DrawPointInLine(x0, y0, color, fill);
        if (dx > dy)
        {
            // For example, from (0,0) to (4,1): dx 8, dy 2, err -2, so y steps on the second
            // iteration, giving stamps at (1,0), (2,1) and (3,1).
            err = dy - (dx >> 1);

            while (Mathf.Abs(x0 - x1) > 1)
            {
                if (err >= 0)
                {
                    y0 += stepy;
                    err -= dx;
                }

                x0 += stepx;
                err += dy;

                DrawPointInLine(x0, y0, color, false);
            }
        }
        else
        {
            err = dx - (dy >> 1);

            while (Mathf.Abs(y0 - y1) > 1)
            {
                if (err >= 0)
                {
                    x0 += stepx;
                    err -= dy;
                }

                y0 += stepy;
                err += dx;

                DrawPointInLine(x0, y0, color, false);
            }
        }
    }

    /// <summary>
    /// Uploads at most once per physics step, however many segments Update drew.
    /// </summary>
    public void FixedUpdate()
    {
        if (needChange)
        {
            texture2D.Apply();
            needChange = false;
        }
    }

    public override void Exit()
    {
    }

    public void OnClickSave()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        gameObject_dialogSave.SetActive(true);
    }

    /// <summary>
    /// A page created by Init is removed before going back to source selection; an existing page
    /// returns to level setup.
    /// </summary>
    public void Close()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);


        if (newPageCreated)
        {
            scenario.level.RemovePage(scenario.page);
            scenario.page = null;

            Process.SetState(typeof(StateBuildSelectSource), scenario);
        }
        else
        {
            Process.SetState(typeof(StateBuildSetup), scenario.level);
        }
    }

    public void OnCompute()
    {
    }

    // Boutons du bas de l ecran
    public void OnClickColorBlack()
    {
        SetColor(BRUSH_TYPE.BLACK);
    }
    public void OnClickColorBlue()
    {
        SetColor(BRUSH_TYPE.BLUE);
    }
    public void OnClickColorRed()
    {
        SetColor(BRUSH_TYPE.RED);
    }
    public void OnClickColorGreen()
    {
        SetColor(BRUSH_TYPE.GREEN);
    }
    public void OnClickColorWhite()
    {
        SetColor(BRUSH_TYPE.WHITE);
    }

    public void OnClickMove()
    {
        SetColor(BRUSH_TYPE.MOVE);
    }

    public void OnClickSize()
    {
        sliderDialog.SetActive(true);
        Game.Punch(sliderDialog);
    }

    /// <summary>
    /// Overwrites the file chosen in Init: drawing.png for a new page, the page's cache file
    /// otherwise.
    /// </summary>
    void Save()
    {
        byte[] b = texture2D.EncodeToPNG();
        File.WriteAllBytes(filename, b);
    }

    public void OnClickCompute()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        gameObject_dialogCompute.SetActive(true);
        Game.Punch(gameObject_dialogCompute);
    }

    public void OnClickComputeYES()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        gameObject_dialogCompute.SetActive(false);
        // Saves before handing the path over, so scenario.filename names the current drawing.
        Save();
		scenario.filename = filename;
        Process.SetState(typeof(StateBuildCompute), scenario);
    }

    public void OnClickComputeNO()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        gameObject_dialogCompute.SetActive(false);
    }

    public void OnClickClear()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        gameObject_dialogClear.SetActive(true);
        Game.Punch(gameObject_dialogClear);
    }

    public void OnClickClearYES()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        gameObject_dialogClear.SetActive(false);
        // Resets to pure white, not to whitestColor.
        buffer = new Color32[width * height];
        for (int k = 0; k < width * height; k++)
        {
            buffer[k] = new Color32(255, 255, 255, 255);
        }
        texture2D.SetPixels32(buffer);
        texture2D.Apply();
    }

    public void OnClickClearNO()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        gameObject_dialogClear.SetActive(false);
    }

    public void OnClickSaveYES()
    {
        Save();
        Close();
    }

    public void OnClickSaveNO()
    {
        Close();
    }


    public void OnClickZoomIn()
    {
        // Each tap grows the scale by 10%, capped at 8.
        sheet.transform.localScale *= 1.1f;
        if (sheet.transform.localScale.x > 8)
        {
            sheet.transform.localScale = Vector3.one * 8;
        }
        sheetRect = GetScreenRect(sheet.GetComponent<RectTransform>());
    }

    public void OnClickZoomOut()
    {
        // Shrinks by 10%; below 1 the sheet snaps back to scale 1 and the centre.
        sheet.transform.localScale *= 0.9f;
        if (sheet.transform.localScale.x < 1)
        {
            sheet.transform.localScale = Vector3.one;
            sheet.transform.localPosition = Vector3.zero;
        }
        sheetRect = GetScreenRect(sheet.GetComponent<RectTransform>());
    }

    public void OnClickUndo()
    {
        // Discards the snapshot of a stroke still in progress.
        if (currentUndo != null)
        {
            currentUndo = null;
        }

        if (undoList.Count > 0)
        {
            UndoDesc undoDesc = undoList[undoList.Count-1];
            // Restores the newest snapshot; FixedUpdate uploads it through needChange.
            texture2D.SetPixels32(undoDesc.buffer);
            needChange = true;

            undoList.RemoveAt(undoList.Count-1);
        }
    }

    /// <summary>
    /// Eraser colour; stays white until Init measures a loaded image.
    /// </summary>
    Color whitestColor = Color.white;

    /// <summary>
    /// -1 means there is no previous pinch distance.
    /// </summary>
    float previousDistance = -1;

    // Get color of sheet for better quality of cuts later...
    PW_Color GetWhitestPoint_MeanV( Color32[] buffer, int width, int height )
    {
	    // Keeps the count HSV triples with the largest value minus saturation in a list sorted
	    // ascending, so index 0 is the weakest one kept. It then averages their X, Y, Z components
	    // and returns that colour.
	    float EDGE = 0.00005f;
	    // count is 0.005% of the pixels, at least 10; a 1024x1024 image gives 52.
	    int count = Mathf.Max(10, (int)((float)(width)*(float)(height)*EDGE));
	    List<Vector3> colors = new List<Vector3>();

	    PW_Color color = new PW_Color(buffer[0]);
	    Vector3 v = new Vector3(color.h, color.s, color.v);

	    CompareColorZ comparer = new CompareColorZ();
	    // The first pixel is seeded before the loop and scanned again inside it, so it can appear
	    // twice.
	    colors.Add(v);
	    for (int x = 0; x < width; x++)
	    {
		    for (int y = 0; y < height; y++)
		    {
				color = new PW_Color(buffer[x + y * width]);
				Vector3 v2 = new Vector3(color.h, color.s, color.v);
				v = colors[0];
			    // A pixel joins while the list is short or when it beats the weakest one kept;
			    // after sorting, the weakest is dropped once the list exceeds count.
			    if (v2.z - v2.y > v.z - v.y || colors.Count < count)
			    {
				    colors.Add(v2);
				    colors.Sort(comparer);

				    if (colors.Count == count + 1)
				    {
					    colors.RemoveAt(0);
				    }
			    }
		    }
	    }

	    Vector3 whitest = Vector3.zero;
	    for (int i = 0; i < colors.Count; i++)
	    {
			PW_Color colorTemp = new PW_Color();
			colorTemp.h = colors[i].x;
			colorTemp.s = colors[i].y;
			colorTemp.v = colors[i].z;
		    // Sums each kept triple's X, Y, Z components from PW_Color, so the mean is taken in
		    // those components rather than in hue.
		    whitest += new Vector3(colorTemp.X, colorTemp.Y, colorTemp.Z);
	    }
	    whitest /= colors.Count;
	    // The last scanned colour object only holds the averaged components before they are copied
	    // into the result.
	    color.X = whitest.x;

	    color.Y = whitest.y;
	    color.Z = whitest.z;
	    return new PW_Color(color);
    }

    public void OnSliderChangeStrokeSize(int value)
    {
        // size sets the stamp half-width in DrawPointInLine and the cursor scale in Update.
        size = (int)sizeSlider.value;
        textSlider.text = sizeSlider.value.ToString();
    }

    void SetColor(BRUSH_TYPE newColorType)
    {
        // Update branches on colorType; MOVE keeps the previous colour and only moves the
        // selection marker.
        colorType = newColorType;

        switch (colorType)
        {
            case BRUSH_TYPE.RED:
                color = Color.red;
                selection.position = buttonRed.position;
                break;
            case BRUSH_TYPE.BLUE:
                color = Color.blue;
                selection.position = buttonBlue.position;
                break;
            case BRUSH_TYPE.GREEN:
                color = Color.green;
                selection.position = buttonGreen.position;
                break;
            case BRUSH_TYPE.BLACK:
                color = Color.black;
                selection.position = buttonBlack.position;
                break;
            case BRUSH_TYPE.WHITE:
                // White paints the measured sheet colour, so erasing matches a photographed sheet.
                color = whitestColor;
                selection.position = buttonWhite.position;
                break;
            case BRUSH_TYPE.MOVE:
                selection.position = buttonMove.position;
                break;
        }
    }
}
