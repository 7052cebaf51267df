/*
 * Turns a picture file into colored mesh shapes on a page through a staged state machine that the
 * caller drives by calling Start once and then Compute repeatedly. The early stages load the image
 * into a texture, copy it into a Pixel grid, and rebalance its white point, saturation and
 * brightness in place. The later stages flood-fill the grid into PW_Shape regions, then hull,
 * smooth, clean and triangulate each region, build its mesh and finally grow the meshes along z.
 * Long stages handle one slice per call, either a band of columns or a single shape, keeping their
 * cursor in parseX and using parsing to know when to reset it, and they report progress from 0 to
 * 1. The shape list is shared by reference with the page data, and each Pixel records which shape
 * claimed it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class PW_LevelProcessing
{
    
    
    
    /// <summary>
    /// When set, images wider than 512 pixels are rescaled to 512 by 512 while loading.
    /// </summary>
    public bool algo_forceResize;
    /// <summary>
    /// Enables the check during triangulation for a shape lying inside another shape, which makes
    /// the enclosing shape's hull be rebuilt.
    /// </summary>
    public bool algo_checkInclusion = true;
    /// <summary>
    /// When set, PNG snapshots of the grid are written between the color correction passes, with
    /// names suffixed _0 to _4.
    /// </summary>
    public bool algo_saveIntermediateFile;
    /// <summary>
    /// Gates both CleanShapes and CleanShapesFace; when false, those stages pass every shape
    /// through unchanged.
    /// </summary>
    public bool algo_cleanShape = true;
    /// <summary>
    /// When false, SmoothMeshes finishes on its first call without touching any shape.
    /// </summary>
    public bool algo_smoothShape = true;
    public bool algo_removeAlignedPoint = true;

    public string error;

    
    private bool debug;

    
    
    
    /// <summary>
    /// The same list instance as levelData.shapes. The cleaning steps edit it in place and return
    /// it, so the reference held by the page data stays current.
    /// </summary>
    private List<PW_Shape> shapes = new List<PW_Shape>(); 

    private STEP _step = STEP.WAITING;
    /// <summary>
    /// The setter ignores assignments of the current value, so the debug log prints once per actual
    /// transition.
    /// </summary>
    public STEP step
    {
        set
        {
            if (_step == value) return;
            if (debug) UnityEngine.Debug.Log("=================> " + value + "<=================");
            _step = value;
        }
        get
        {
            return _step;
        }
    }

    public PW_PageData levelData;
    private PW_Level level;

    

    

    public string filenamePicture;
    
    /// <summary>
    /// Grid indexed [x, y] and built by ConvertImage. Each Pixel's shape field marks the region
    /// that claimed it.
    /// </summary>
    public Pixel [,] background;
    public int width;
    public int height;
    /// <summary>
    /// Equal to width times height; it sizes the flat color buffers written back to textures.
    /// </summary>
    private int sizePixels;
    /// <summary>
    /// Border in pixels that parsing and flood filling never enter.
    /// </summary>
    private const int margin = 5;
    
    /// <summary>
    /// Runs from 0 to 1: parsing fills roughly the first half, hulls take 0.5 to 0.75, smoothing
    /// 0.75 to 0.8 and triangulation 0.8 to 1.
    /// </summary>
    public float progress;
    private PW_Page page;

    /// <summary>
    /// Cursor shared by the sliced stages. It is a column index in ParseLevel and a shape index in
    /// the mesh stages.
    /// </summary>
    private int parseX = -1;
    /// <summary>
    /// Number of columns handled per ParseLevel call, set to width / 100 + 1 when parsing starts.
    /// </summary>
    private int stepParseX = 1;

    /// <summary>
    /// READY tells the next sliced stage to reset its cursor. Each stage switches back to READY
    /// when it finishes.
    /// </summary>
    private PARSING parsing = PARSING.READY;

    /// <summary>
    /// Time at which the one-second grow animation starts.
    /// </summary>
    private float growTime;

    /// <summary>
    /// When the level is null or the url is empty, step is left at ERROR and nothing else is set
    /// up. Otherwise the constructor reuses the given page or asks the level for a new one, binds
    /// fresh page data that shares the shape list, moves the camera and screen to the page
    /// position, and waits in WAITING until Start.
    /// </summary>
    public PW_LevelProcessing(PW_Level _level, PW_Page _page, string image_url)
    {
        if (_level == null)
        {
            UnityEngine.Debug.LogError("NULL level");
            step = STEP.ERROR;
            return;
        }

        if (image_url == null || image_url == string.Empty)
        {
            UnityEngine.Debug.LogError("No background url!");
            step = STEP.ERROR;
            return;
        }
        level = _level;
        filenamePicture = image_url;

        if (_page == null)
        {
            page = level.NewPage();
        }
        else
        {
            page = _page;
        }
        
        levelData = new PW_PageData(page);
        levelData.shapes = shapes;
        
        page.pageData = levelData;
        page.backgroundUrl = image_url;
        CameraZoom.instance.SetPosition(new Vector3(page.position.x, page.position.y, -120f));
        page.InstantiateEcran(new Vector3(page.position.x, page.position.y, -2));

        int p = filenamePicture.LastIndexOf('.');
        if (p == -1)
        {
            p = filenamePicture.Length;
        }

        background = null;
        step = STEP.WAITING;
        if (debug) UnityEngine.Debug.Log("filenamePicture = " + filenamePicture);
    }

    /// <summary>
    /// Must run before Compute does anything, because Compute has no case for WAITING. Resetting
    /// parsing makes the first sliced stage begin from its start.
    /// </summary>
    public void Start()
    {
        if (debug) UnityEngine.Debug.Log("Start");
        step = STEP.READY;
        
        parsing = PARSING.READY;
    }

    /// <summary>
    /// Advances at most one stage per call and returns progress. PARSE_COLOR ends at
    /// PARSE_COLOR_DONE, which no case handles, so the mesh stages begin only once step is set to
    /// COMPUTE_MESHES from outside. WAITING_ANALYSE, SAVE, DONE and ERROR likewise leave the
    /// machine idle.
    /// </summary>
    public float Compute()
    {
        switch (step)
        {
            case STEP.READY:
                step = STEP.LOAD_IMAGE;
                progress = 0.01f;
                break;
            case STEP.LOAD_IMAGE:
                // A failed load sends the machine to ERROR, where it stays.
                if (LoadImage() == true)
                {
                    step = STEP.CONVERT_IMAGE;
                }
                else
                {
                    step = STEP.ERROR;
                }
                break;
            case STEP.CONVERT_IMAGE:
                ConvertImage();
                step = STEP.STORE_BACKGROUNG_TEXTURE;
                break;
            case STEP.STORE_BACKGROUNG_TEXTURE:
                StoreBackgourndTexture();
                step = STEP.EXTEND_BRIGHTNESS;
                break;
            case STEP.EXTEND_BRIGHTNESS:
                if (algo_saveIntermediateFile) SaveBackgroundTexture(filenamePicture + "_0.png");
                // Runs a whole-image white balance first, then a 3 by 3 grid pass that corrects
                // local color casts.
                ExtendBalanceBlancZone(new Rect(0, 0, width, height));
                if (algo_saveIntermediateFile) SaveBackgroundTexture(filenamePicture + "_1.png");
                BalanceBlancOctree();
                if (algo_saveIntermediateFile) SaveBackgroundTexture(filenamePicture + "_2.png");
                step = STEP.COLOR_CORRECTION;
                break;
            //--- Sturctures stuff
            case STEP.COLOR_CORRECTION:
                // Stretches saturation over the whole image, then brightness; both passes change
                // the grid in place.
                ExtendBrightnessS();
                if (algo_saveIntermediateFile) SaveBackgroundTexture(filenamePicture + "_3.png");
                ExtendBrightnessV(new Rect(0, 0, width, height));
                if (algo_saveIntermediateFile) SaveBackgroundTexture(filenamePicture + "_4.png");
                step = STEP.INIT_STRUCTURE;
                break;
            case STEP.INIT_STRUCTURE:
                // Destroys shapes left from a previous run so parsing starts with an empty list.
                InitLevel();
                step = STEP.PARSE_COLOR;
                break;
            case STEP.PARSE_COLOR:
                // Returns false until every column has been scanned, so this case repeats across
                // calls.
                if (ParseLevel(1f) == true)
                {
                    step = STEP.PARSE_COLOR_DONE;
                }
                break;
            case STEP.COMPUTE_MESHES:
                if (ComputeMeshes() == true)
                {
                    step = STEP.SMOOTH_MESHES;
                }
                break;
            case STEP.SMOOTH_MESHES:
                if (SmoothMeshes() == true)
                {
                    step = STEP.CLEAN_MESHES;
                }
                break;
            case STEP.CLEAN_MESHES:
                if (CleanMeshes() == true)
                {
                    step = STEP.TRIANGULATE_MESHES;
                }
                break;
            case STEP.TRIANGULATE_MESHES:
                if (TriangulateMeshes() == true)
                {
                    step = STEP.CLEAN_MESHES_FACES;
                }
                break;
            case STEP.CLEAN_MESHES_FACES:
                if (CleanMeshesFace() == true)
                {
                    step = STEP.GENERATE_MESHES;
                }
                break;
            case STEP.GENERATE_MESHES:
                GenerateMeshes();
                step = STEP.GROW_MESHES;
                // Recorded here so the grow animation measures time from mesh creation.
                growTime = Time.time;
                break;
            case STEP.GROW_MESHES:
                if (GrowMeshes() == true)
                {
                    step = STEP.DONE;
                }
                break;
        }
        return progress;
    }

    /// <summary>
    /// Load the texture from the game data
    /// </summary>
    /// <returns></returns>
    private bool LoadImage()
    {
        if (filenamePicture == null || filenamePicture.Length == 0)
        {
            UnityEngine.Debug.LogError("invalid filename");
            return false;
        }

        byte[] bytes = File.ReadAllBytes(filenamePicture);
        if (bytes == null)
        {
            error = "Failed to load " + filenamePicture;
            UnityEngine.Debug.LogError(error);
            return false;
        }

        // The 4 by 4 size is a placeholder, because Texture2D.LoadImage resizes the texture to the
        // decoded image. width, height and sizePixels are read after the optional resize, so they
        // match the final texture.
        levelData.textureBackground = new Texture2D(4, 4);
        levelData.textureBackground.LoadImage(bytes);

        // Only the width is tested, and the resize target is 512 by 512 whatever the aspect ratio,
        // so a 1024 by 512 image becomes square.
        if (levelData.textureBackground.width > 512 && algo_forceResize == true)
        {
            ResizeImage();
        }

        width = levelData.textureBackground.width;
        height = levelData.textureBackground.height;
        sizePixels = width * height;

        return true;
    }

    /// <summary>
    /// Resize the background image in case texture is too big
    /// </summary>
    private void ResizeImage()
    {
        if (levelData.textureBackground == null) return;

        levelData.textureBackground = TextureScale2.ResizeTexture(levelData.textureBackground, TextureScale2.ImageFilterMode.Average, 512, 512);
    }

    /// <summary>
    /// Convert background image into a PW_Color type array
    /// </summary>
    private void ConvertImage()
    {
        // Texture pixels form a flat array in rows starting at the bottom-left, so pixel (i, j)
        // sits at i + j * width. For width 512, pixel (3, 2) is index 1027.
        background = new Pixel[width, height];

        Color32[] p = levelData.textureBackground.GetPixels32();

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                background[i, j] = new Pixel( new PW_Color(p[i + j * width]));
            }
        }

        // textureTemp starts as a copy of the loaded colors. ApplyBackground later overwrites it
        // from the grid and shows it as the backscreen.
        levelData.textureTemp = new Texture2D(width, height);
        levelData.textureTemp.SetPixels32(p);
    }


    /// <summary>
    /// Change the backround screen texture
    /// </summary>
    private void StoreBackgourndTexture()
    {
        // Points every shape currently in the list at the loaded texture, then pushes the grid to
        // the page backscreen.
        for (int i = 0; i < shapes.Count; i++)
        {
            PW_Shape s = shapes[i];

            s.backgroundTexture = levelData.textureBackground;
        }
        ApplyBackground();
    }

    /// <summary>
    /// Shifts every pixel's RGB by half of how far the image's white point strays from its own gray
    /// mean. For a white point of (0.9, 0.8, 0.7) the mean is 0.8, so 0.05 is taken from red, green
    /// is unchanged and 0.05 is added to blue.
    /// </summary>
    private void ExtendCorrectColors()
    {
        /*
         *  Using this method is possible to correct colors but there is
         * DIFFERENT colors on the same shape. This is not allowed because the brush will stamp a different color!
        */

        PW_Color c = GetWhitestPoint(new Rect(0, 0, width, height));
        float v = (c.r + c.g + c.b) / 3;

        c.r = 0.5f * (c.r - v);
        c.g = 0.5f * (c.g - v);
        c.b = 0.5f * (c.b - v);

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                background[i, j].color.r -= c.r;
                background[i, j].color.g -= c.g;
                background[i, j].color.b -= c.b;
            }
        }
    }

    /// <summary>
    /// Splits the image into a 3 by 3 grid of equal zones and white-balances each zone against its
    /// own whitest point. Zone sizes use integer division, so with width 1000 each zone is 333 wide
    /// and column 999 falls in none of them.
    /// </summary>
    private void BalanceBlancOctree()
    {
        int nbX = 3, nbY = 3;
        int wZone = width / nbX;
        int hZone = height / nbY;
        for (int i = 0; i < nbX; i++)
        {
            for (int j = 0; j < nbY; j++)
            {
                Rect r = new Rect(wZone * i, hZone * j, wZone, hZone);
                ExtendBalanceBlancZone(r);
            }
        }
    }
    /// <summary>
    /// Uses the same 3 by 3 split as BalanceBlancOctree, but scales each zone by the reciprocal of
    /// its whitest XYZ instead.
    /// </summary>
    private void ExtendCorrectColorsOctree()
    {
        int nbX = 3, nbY = 3;
        int wZone = width / nbX;
        int hZone = height / nbY;
        for (int i = 0; i < nbX; i++)
        {
            for (int j = 0; j < nbY; j++)
            {
                Rect r = new Rect(wZone * i, hZone * j, wZone, hZone);
                ExtendCorrectColorsOctreeZone(r);
            }
        }
    }

    /// <summary>
    /// All the white balance and color correction code goes through here. It averages the
    /// brightest, least saturated 0.005% of the zone, with a floor of ten samples, and returns a
    /// fresh copy.
    /// </summary>
    private PW_Color GetWhitestPoint(Rect zone)
    {
        PW_Color c = GetWhitestPoint_MeanV(zone, 0.00005f);
        return new PW_Color(c);
    }

    /// <summary>
    /// Picks the single pixel with the largest r + g + b. On a tie the first pixel found wins,
    /// scanning column by column.
    /// </summary>
    private PW_Color GetWhitestPoint_SumRGB(Rect zone)
    {
        PW_Color c = background[(int)zone.x, (int)zone.y].color;
        float v = c.r + c.g + c.b;
        float maxV = v;
        PW_Color wp = background[(int)zone.x, (int)zone.y].color;

        for (int a = (int)zone.x; a < zone.xMax; a++)
        {
            for (int b = (int)zone.y; b < zone.yMax; b++)
            {
                c = background[a, b].color;
                float vv = c.r + c.g + c.b;
                if (vv < v) v = vv;
                if (vv > maxV)
                {
                    maxV = vv;
                    wp = background[a, b].color;
                }
            }
        }
        return new PW_Color(wp);
    }
    
    /// <summary>
    /// Scores each pixel by brightness minus saturation, so a pale gray can beat a brighter
    /// saturated color.
    /// </summary>
    private PW_Color GetWhitestPoint_BiggestV(Rect zone)
    {
        PW_Color c = background[(int)zone.x, (int)zone.y].color;        
        float v = c.v - c.s;
        
        PW_Color wp = background[(int)zone.x, (int)zone.y].color;

        for (int a = (int)zone.x; a < zone.xMax; a++)
        {
            for (int b = (int)zone.y; b < zone.yMax; b++)
            {
                c = background[a, b].color;
                float vv = c.v - c.s;
                if (vv > v)
                {
                    v = vv;
                    wp = background[a, b].color;
                }
            }
        }
        return new PW_Color(wp);
    }

    /// <summary>
    /// Picks the pixel whose XYZ vector is longest.
    /// </summary>
    private PW_Color GetWhitestPoint_SumXYZ(Rect zone)
    {
        PW_Color c = background[(int)zone.x, (int)zone.y].color;
        float v = c.X * c.X + c.Y * c.Y + c.Z * c.Z;
        float maxV = v;
        PW_Color wp = background[(int)zone.x, (int)zone.y].color;

        for (int a = (int)zone.x; a < zone.xMax; a++)
        {
            for (int b = (int)zone.y; b < zone.yMax; b++)
            {
                c = background[a, b].color;
                float vv = c.X * c.X + c.Y * c.Y + c.Z * c.Z;
                if (vv < v) v = vv;
                if (vv > maxV)
                {
                    maxV = vv;
                    wp = background[a, b].color;
                }
            }
        }

        return new PW_Color(wp);
    }

    /// <summary>
    /// Keeps the nbSurface pixels with the longest XYZ vectors in a list sorted ascending, so the
    /// weakest sits at index 0 and is dropped when the list grows one past the limit. The kept
    /// vectors are then averaged.
    /// </summary>
    private PW_Color GetWhitestPoint_MeanXYZ(Rect zone, float percent)
    {
        int nbSurface = (int)(zone.width * zone.height * percent);

        List<Vector3> pw = new List<Vector3>();

        PW_Color c = background[(int)zone.x, (int)zone.y].color;
        
        Vector3 newColor = new Vector3(c.X, c.Y, c.Z);
        CompareColor cc = new CompareColor();
        pw.Add(newColor);

        for (int a = (int)zone.x; a < zone.xMax; a++)
        {
            for (int b = (int)zone.y; b < zone.yMax; b++)
            {
                c = background[a, b].color;
                newColor = new Vector3(c.X, c.Y, c.Z);
                
                if (newColor.sqrMagnitude > pw[0].sqrMagnitude || pw.Count < nbSurface)
                {
                    pw.Add(newColor);
                    pw.Sort(cc);

                    if (pw.Count == nbSurface + 1)
                    {
                        pw.RemoveAt(0);
                    }
                }
            }
        }

        Vector3 newWp = Vector3.zero;

        for (int i = 0; i < pw.Count; i++)
        {
            newWp += pw[i];
        }
        newWp /= pw.Count;
        c = new PW_Color(c);
        c.X = newWp.x;
        c.Y = newWp.y;
        c.Z = newWp.z;

        return new PW_Color(c);
    }

    /// <summary>
    /// Uses the same top-N selection as GetWhitestPoint_MeanXYZ, but scores by v - s through
    /// CompareColorZ and never lets N fall below ten. For a 512 by 512 zone at 0.00005, 262144 *
    /// 0.00005 gives 13 samples; for a 170 by 170 zone it gives 1, which is raised to 10.
    /// </summary>
    private PW_Color GetWhitestPoint_MeanV(Rect zone, float percent)
    {
        int nbSurface = Mathf.Max(10, (int)(zone.width * zone.height * percent));

        List<Vector3> pw = new List<Vector3>();

        PW_Color c = background[(int)zone.x, (int)zone.y].color;
        
        Vector3 newColor = new Vector3(c.h, c.s, c.v);
        CompareColorZ cc = new CompareColorZ();
        pw.Add(newColor);

        for (int a = (int)zone.x; a < zone.xMax; a++)
        {
            for (int b = (int)zone.y; b < zone.yMax; b++)
            {
                c = background[a, b].color;
                newColor = new Vector3(c.h, c.s, c.v);
                
                // A candidate enters while the list is short, or when it beats the weakest kept
                // entry. Sorting after each insertion keeps the weakest at index 0.
                if (newColor.z - newColor.y > pw[0].z - pw[0].y || pw.Count < nbSurface)
                {
                    pw.Add(newColor);
                    pw.Sort(cc);

                    if (pw.Count == nbSurface + 1)
                    {
                        pw.RemoveAt(0);
                    }
                }
            }
        }

        Vector3 newWp = Vector3.zero;

        // The average is taken in XYZ: each kept h, s, v triple is loaded into a new PW_Color and
        // its X, Y and Z are read back.
        for (int i = 0; i < pw.Count; i++)
        {
            PW_Color newC = new PW_Color();
            newC.h = pw[i].x;
            newC.s = pw[i].y;
            newC.v = pw[i].z;

            newWp += new Vector3( newC.X, newC.Y, newC.Z );
        }

        newWp /= pw.Count;

        // Copies the last scanned pixel's color only to have an object that carries the averaged
        // XYZ.
        c = new PW_Color(c);
        c.X = newWp.x;
        c.Y = newWp.y;
        c.Z = newWp.z;

        return new PW_Color(c);
    }

    /// <summary>
    /// Divides the zone's XYZ by its whitest point's XYZ, so that point maps to (1, 1, 1). A white
    /// point X of 0.8 scales X by 1.25.
    /// </summary>
    private void ExtendCorrectColorsOctreeZone(Rect zone)
    {
        PW_Color c = GetWhitestPoint(zone);

        c.X = 1f / c.X;
        c.Y = 1f / c.Y;
        c.Z = 1f / c.Z;

        for (int a = (int)zone.x; a < zone.xMax; a++)
        {
            for (int b = (int)zone.y; b < zone.yMax; b++)
            {
                background[a, b].color.X *= c.X;
                background[a, b].color.Y *= c.Y;
                background[a, b].color.Z *= c.Z;
            }
        }
    }

    /// <summary>
    /// White-balances one zone by scaling each XYZ channel by the reference white over the zone's
    /// white point. ObjectZero and Balance3 are identities, so Balance2 equals Ratio. With a
    /// reference X of 0.95 and a zone white X of 0.8, X is multiplied by 1.1875.
    /// </summary>
    private void ExtendBalanceBlancZone(Rect zone)
    {
        Matrix3x3 ObjectZero = new Matrix3x3(1f, 0f, 0f, 
                                             0f, 1f, 0f, 
                                             0f, 0f, 1f);

        Matrix3x3 Balance3 = new Matrix3x3(1f, 0f, 0f,
                                           0f, 1f, 0f,
                                           0f, 0f, 1f);


        PW_Color whitePoint = GetWhitestPoint(zone);
        PW_Color colorWhite = PW_Color.white;

        Vector3 vector_WP_XYZ = new Vector3(whitePoint.X, whitePoint.Y, whitePoint.Z);
        Vector3 vector_D65_XYZ = new Vector3(colorWhite.X, colorWhite.Y, colorWhite.Z);


        Vector3 R1 = ObjectZero.MultiplyVector(vector_D65_XYZ);
        Vector3 R2 = ObjectZero.MultiplyVector(vector_WP_XYZ);
        Matrix3x3 Ratio = new Matrix3x3(R1.x / R2.x, 0f, 0f, 
                                        0f, R1.y / R2.y, 0f, 
                                        0f, 0f, R1.z / R2.z);

        Matrix3x3 Balance2 = Balance3 * Ratio * ObjectZero;

        for (int a = (int)zone.x; a < zone.xMax; a++)
        {
            for (int b = (int)zone.y; b < zone.yMax; b++)
            {
                PW_Color c = background[a, b].color;
                Vector3 v = new Vector3(c.X, c.Y, c.Z);
                v = Balance2.MultiplyVector(v);

                c.X = v.x;
                c.Y = v.y;
                c.Z = v.z;

                      
                        
            }
        }
    }

    /// <summary>
    /// Save the current background texture
    /// </summary>
    /// <param name="filename">Name of the saved file</param>
    public void SaveBackgroundTexture(string filename)
    {
        // Writes the grid into textureBackground, replacing the loaded image on that texture, and
        // encodes the result as PNG.
        Color[] c = new Color[sizePixels];

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                c[i + j * width] = background[i, j].color.GetColor();
            }
        }
        levelData.textureBackground.SetPixels(c);
        levelData.textureBackground.Apply();



        byte[] bytes = levelData.textureBackground.EncodeToPNG();

        string fullname;

        // A name with a drive letter followed by ':' and '\' is used as it is; any other name is
        // placed under Game.instance.path.
        if (filename[1] == ':' && filename[2] == '\\')
        {
            fullname = filename; 
        }
        else
        {
            fullname = Game.instance.path + filename;
        }
        File.WriteAllBytes(fullname, bytes);
    }

    /// <summary>
    /// Extend brightness in a zone
    /// </summary>
    /// <param name="zone">Zone from the image impacted</param>
    private void ExtendBrightnessV(Rect zone)
    {
        // Min-max stretches HSV value across the zone, with both bounds seeded from its first
        // pixel. A uniform zone is left unchanged, which avoids dividing by zero.
        float min_v = background[(int)zone.x, (int)zone.y].color.v;
        float max_v = min_v;

        for (int i = (int)zone.x; i < zone.xMax; i++)
        {
            for (int j = (int)zone.y; j < zone.yMax; j++)
            {
                float z = background[i, j].color.v;

                min_v = Mathf.Min(min_v, z);
                max_v = Mathf.Max(max_v, z);
            }
        }
        if (min_v == max_v)
        {
            UnityEngine.Debug.Log("MAX   min_v=" + min_v);
            return;
        }

        // A range that never reaches past the middle is stretched against the full scale instead.
        // With min 0.2 and max 0.4, max becomes 1, so 0.4 maps to 0.25 rather than 1 and a dark
        // image stays dark. A bright image likewise keeps its min at 0.
        if (max_v < 0.5f) max_v = 1f;
        if (min_v > 0.5f) min_v = 0f;

        for (int i = (int)zone.x; i < zone.xMax; i++)
        {
            for (int j = (int)zone.y; j < zone.yMax; j++)
            {
                background[i, j].color.v = (background[i, j].color.v - min_v) / (max_v - min_v);
            }
        }
    }

    /// <summary>
    /// Extend brightness
    /// </summary>
    private void ExtendBrightnessS()
    {
        // Applies the same stretch as ExtendBrightnessV to saturation over the whole image, but
        // without the early return for a uniform image.
        float min_s = background[0, 0].color.s;
        float max_s = min_s;

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                float s = background[i, j].color.s;

                min_s = Mathf.Min(min_s, s);
                max_s = Mathf.Max(max_s, s);
            }
        }
        // For saturations between 0.6 and 0.9, max stays 0.9 but min drops to 0, so 0.6 becomes
        // about 0.67 instead of 0.
        if (max_s < 0.5f) max_s = 1f;
        if (min_s > 0.5f) min_s = 0f;


        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                background[i, j].color.s = (background[i, j].color.s - min_s) / (max_s - min_s);
            }
        }
    }

    /// <summary>
    /// Walks 10 by 10 blocks inside the margin, finds a nearby whitest color for each block, marks
    /// the block's pixels that are close to it in a scratch buffer, and then sets every marked
    /// pixel to white. Marking first means whitening one block cannot change the comparisons for
    /// the next.
    /// </summary>
    private void ExtendBrightnessWindow()
    {

        Color[] analysePixel = new Color[sizePixels];
        

        for (int i = margin; i < width - margin; i += 10)
        {
            for (int j = margin; j < height - margin; j += 10)
            {
                progress = (float)i / width;
                // The search is centred margin pixels past the block's corner.
                PW_Color wp = WhitestColor(i + margin, j + margin);

                for (int a = i; a < i + 10 && a < width - margin; a++)
                {
                    for (int b = j; b < j + 10 && b < height - margin; b++)
                    {
                        if (wp.IsClose(background[a, b].color))
                        {
                            analysePixel[a + b * width] = Color.red;
                        }
                    }
                }

            }
        }

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                if (analysePixel[i + j * width] == Color.red)
                {
                    background[i, j].color.SetWhite();
                }
            }
        }
    }

    /// <summary>
    /// Forces to white every pixel inside the margin that is bright (v above 0.65) and weakly
    /// saturated (s below 0.4).
    /// </summary>
    private void ExtendBrightness4()
    {
        //-- Set the white to real white on the edge

        for (int i = margin; i < width - margin; i++)
        {
            for (int j = margin; j < height - margin; j++)
            {
                progress = (float)i / width;
                if (background[i, j].color.v > 0.65f && background[i, j].color.s < 0.4f)
                {
                    background[i, j].color.SetWhite();
                }
            }
        }
    }

    /// <summary>
    /// Copies the grid's colors into textureTemp and shows it as the page backscreen, or clears the
    /// backscreen when the page uses the _UNI type. Debug.Break pauses the editor when the temp
    /// texture does not exist yet.
    /// </summary>
    private void ApplyBackground()
    {
        if (levelData.textureTemp == null)
        {
            UnityEngine.Debug.Break();
            return;
        }

        Color[] c = new Color[sizePixels];

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                c[i + j * width] = background[i, j].color.GetColor();
            }
        }
        levelData.textureTemp.SetPixels(c);
        levelData.textureTemp.Apply();

        if (page != null)
        {
            if (page.backscreenType == PW_Page.BACKSCREEN_TYPE._UNI) page.SetBackscreen(null);
            else page.SetBackscreen(levelData.textureTemp);
        }
    }

    /// <summary>
    /// Find the nearest whitest point of position x y in a color field
    /// </summary>
    /// <param name="x">position x</param>
    /// <param name="y">position y</param>
    /// <returns>PW_Color</returns>
    private PW_Color WhitestColor(int x, int y)
    {
        // Samples every fifth pixel within 60 of (x, y), staying 5 pixels from the edges, and
        // returns the brightest one whose saturation is below 0.15. If no such pixel is brighter
        // than the start, the start pixel's color is returned.
        float v = background[x, y].color.v;
        int xx = x;
        int yy = y;
        int searchRadius = 60;

        for (int i = Mathf.Max(5, x - searchRadius); i < x + searchRadius && i < width - 5; i += 5)
        {
            for (int j = Mathf.Max(5, y - searchRadius); j < y + searchRadius && j < height - 5; j += 5)
            {
                float vv = background[i, j].color.v;
                float ss = background[i, j].color.s;
                if (v < vv && ss < 0.15f)
                {
                    v = vv;
                    xx = i;
                    yy = j;
                }
            }
        }
        return background[xx, yy].color;
    }

    /// <summary>
    /// In cas it is an edge color, put it RED in buffer
    /// </summary>
    /// <param name="x">position x</param>
    /// <param name="y">position y</param>
    /// <param name="offsetX">step from x</param>
    /// <param name="offsetY">step from y</param>
    /// <param name="buffer">buffer containing results for edge debugging</param>
    private void CheckSquare(int x, int y, int offsetX, int offsetY, Color[] buffer)
    {
        // Marks the buffer red when the pixel matches its offset neighbour and green when it does
        // not.
        if (x < 0 || x >= width) return;
        if (y < 0 || y >= height) return;

        if (background[x, y].color.IsClose(background[x + offsetX, y + offsetY].color))
        {
            buffer[x + y * width] = Color.red;
        }
        else
        {
            buffer[x + y * width] = Color.green;
        }
    }

    private void InitLevel()
    {

        for (int i = 0; i < shapes.Count; i++)
        {
            PW_Shape shape = shapes[i];
            // Each shape's GameObject is destroyed, not just dropped from the list.
            GameObject.Destroy(shape.gameObject);
        }
        shapes.Clear();
    }

    /// <summary>
    /// Scans stepParseX columns per call, starting at the left margin. For width 512 that is 6
    /// columns, so about 84 calls cover the 502 usable columns. Each unclaimed pixel whose shape
    /// color sorts below BACKGROUND seeds a flood fill; any other pixel is claimed by whiteShape.
    /// Returns true and resets parsing once the right margin is reached.
    /// </summary>
    private bool ParseLevel(float precision)
    {

        if (parsing == PARSING.READY)
        {
            parseX = margin;
            parsing = PARSING.COMPUTE;
            stepParseX = width / 100 + 1;
        }

        int overParseX = parseX + stepParseX;
        while (parseX < (width - margin) && parseX < overParseX)
        {
            // Maps the current column onto roughly the first half of progress.
            progress = (float)parseX / (float)(width - margin * 2) * 0.5f;
            for (int y = margin; y < height - margin; y++)
            {
                Point2D pt = new Point2D((float)parseX, (float)y);

                Pixel pixel = background[parseX, y];

                if (pixel.shape == null)
                {
                    PW_Shape.SHAPE_TYPE color = pixel.color.GetShapeColor();

                    if (color < PW_Shape.SHAPE_TYPE.BACKGROUND) //Masking extgracted color
                    {
                        PW_Shape s = CreateShape(color, pt);

                        Remplissage(pt, s, precision, true);
                        
                        // Regions of four points or fewer are not kept, but their pixels stay
                        // claimed and never seed another fill.
                        if (s.nbPoints > 4)
                        {
                            shapes.Add(s);
                        }
                    }
                    else
                    {
                        // Claiming the pixel stops later scans and fills from testing it again.
                        pixel.shape = whiteShape;
                    }
                }
            }
            parseX++;
        }

        if (parseX < (width - margin))
        {
            return false;
        }
        parsing = PARSING.READY;
        return true;
    }

    /// <summary>
    /// Shared owner for visited background pixels, of type INVALID; it is never added to shapes.
    /// </summary>
    PW_Shape whiteShape = new PW_Shape(PW_Shape.SHAPE_TYPE.INVALID);

    /// <summary>
    /// Runs the windowed concave hull on one shape per call, moving progress from 0.5 to 0.75.
    /// Returns true after the last shape, or at once when there are no shapes.
    /// </summary>
    private bool ComputeMeshes()
    {
        if (this.parsing == PARSING.READY)
        {
            parseX = 0;
            parsing = PARSING.COMPUTE;
        }

        if (shapes.Count == 0)
        {
            parsing = PARSING.READY;
            return true;
        }

        PW_Shape s = shapes[parseX];
        s.ConcaveHullWindowed(this);
        progress = 0.5f + ((float)parseX / (float)shapes.Count) * 0.25f;

        parseX++;

        if (parseX < shapes.Count)
        {
            return false;
        }
        parsing = PARSING.READY;
        return true;
    }

    /// <summary>
    /// Finishes in a single call, filtering the list in place.
    /// </summary>
    private bool CleanMeshes()
    {
        if (algo_cleanShape == true)
        {
            int oldNB = shapes.Count;
            shapes = CleanShapes(shapes);
            if (debug) UnityEngine.Debug.Log("CleanMeshes: Removed " + (oldNB - shapes.Count) + " shapes");
        }

        parsing = PARSING.READY;
        return true;
    }

    private bool CleanMeshesFace()
    {
        if (algo_cleanShape == true)
        {
            int oldNB = shapes.Count;
            shapes = CleanShapesFace(shapes);
            if (debug) UnityEngine.Debug.Log("CleanMeshesFace: Removed " + (oldNB - shapes.Count) + " shapes");
        }
        parsing = PARSING.READY;
        return true;
    }

    /// <summary>
    /// Smooths one shape per call, moving progress from 0.75 to 0.8. When algo_smoothShape is off,
    /// it only resets parsing and reports done.
    /// </summary>
    bool SmoothMeshes()
    {
        if (algo_smoothShape == true)
        {
            if (this.parsing == PARSING.READY)
            {
                parseX = 0;
                parsing = PARSING.COMPUTE;
            }

            if (shapes.Count == 0)
            {
                parsing = PARSING.READY;
                return true;
            }

            PW_Shape s = shapes[parseX];

            s.Smooth(-1, -1);
            progress = 0.75f + ((float)parseX / (float)shapes.Count) * 0.05f;

            parseX++;

            if (parseX < shapes.Count)
            {
                return false;
            }
            if (debug) UnityEngine.Debug.Log("Add " + shapes.Count + " new shapes");
            
        }
        parsing = PARSING.READY;
        return true;
    }

    /// <summary>
    /// Triangulates one shape per call, moving progress from 0.8 to 1. When inclusion checking is
    /// on and the shape lies inside another, the enclosing shape's hull is first rebuilt from a
    /// point beside the inner shape.
    /// </summary>
    private bool TriangulateMeshes()
    {
        if (this.parsing == PARSING.READY)
        {
            parseX = 0;
            parsing = PARSING.COMPUTE;
        }

        if (shapes.Count == 0)
        {
            parsing = PARSING.READY;
            return true;
        }

        PW_Shape s = shapes[parseX];

        if (algo_checkInclusion == true)
        {

            PW_Shape inclusionShape = CheckInclusion(s, shapes);

            if (inclusionShape != null)
            {
                // Walks right from near the inner shape's centre until it reaches a pixel owned by
                // the enclosing shape, and hands that point to the hull rebuild. If no such pixel
                // appears before the image edge, the enclosing shape is left alone.
                Point2D pt = s.GetPointNearCenter();

                while ((pt.x += 1f) < width)
                {
                    if (background[(int)pt.x, (int)pt.y].shape == inclusionShape)
                    {
                        

                        if (debug) UnityEngine.Debug.Log("Inclusion at " + pt.x + " " + pt.y + " " + s.type.ToString() + " " + s.surfacePt.Count);

                        // Saves the enclosing shape's points and faces so the rebuild can be
                        // undone.
                        List<Point2D> oldPtShape = new List<Point2D>(inclusionShape.surfacePt);
                        int[] oldFace = null;
                        if (inclusionShape.faces != null)
                        {
                            oldFace = new int[inclusionShape.faces.Length];
                            // BlockCopy counts bytes, hence four per int.
                            Buffer.BlockCopy(inclusionShape.faces, 0, oldFace, 0, inclusionShape.faces.Length * 4);
                        }

                        inclusionShape.ConcaveHullWindowed(this, pt);


                        if (inclusionShape.faces != null)
                        {
                            inclusionShape.faces = null;
                            // Only an enclosing shape that already has faces is retriangulated
                            // here, and its faces are cleared first.
                            inclusionShape.Triangulate(algo_removeAlignedPoint);
                        }

                        // If the rebuilt hull still contains the inner shape, the saved points and
                        // faces are put back.
                        if (inclusionShape.Contains(s, 200f))
                        {
                            inclusionShape.surfacePt = oldPtShape;
                            inclusionShape.faces = oldFace;
                        }

                        break;
                    }
                }
            }
        }
        
       
        s.Triangulate(algo_removeAlignedPoint);
        progress = 0.8f + ((float)parseX / (float)shapes.Count) * 0.2f;

        parseX++;

        if (parseX < shapes.Count)
        {
            return false;
        }

        if (debug) UnityEngine.Debug.Log("Add " + shapes.Count + " new shapes");

        parsing = PARSING.READY;
        return true;
    }

    /// <summary>
    /// Returns the first other non-null shape that Contains the given one with the argument 200, or
    /// null if there is none. When several qualify, list order decides.
    /// </summary>
    private PW_Shape CheckInclusion(PW_Shape smallShape, List<PW_Shape> bigShapes)
    {
        for (int i = 0; i < bigShapes.Count; i++)
        {
            PW_Shape s = bigShapes[i];

            if (s == null) continue;
            if (s == smallShape) continue;

            if (s.Contains(smallShape, 200f))
            {
                return s;
            }
        }
        return null;
    }

    /// <summary>
    /// Create a new biggest PW_Color colored area from default color in image
    /// Return the number of pixel colored
    /// </summary>
    /// <param name="position">Starting position</param>
    /// <param name="shape">The shape receiving the colored area</param>
    private int Remplissage(Vector2 position, PW_Shape shape, float precision, bool addVertex = true)
    {
        // Breadth-first flood fill from position. Each dequeued point scans the window from 3
        // before to 2 after it on each axis, clipped to the margins, and claims every unowned
        // pixel whose color passes IsColor for the shape's current type. Returns the number of
        // pixels claimed, seed included.
        bool overridePixels = false;

        Queue<Vector2> queue = new Queue<Vector2>();

        queue.Enqueue(position);

        // The seed is claimed before the loop, so its neighbours never queue it again.
        background[(int)position.x, (int)position.y].shape = shape;
        shape.AddPoint(new Point2D(position));

        PW_Color sum_c = new PW_Color(background[(int)position.x, (int)position.y].color);
        PW_Color pos_c = new PW_Color(sum_c);

        Color bufferColor = shape.GetColor();
        int n = 1;
        do
        {
            Vector2 pt = queue.Dequeue();

            for (int i = Mathf.Max(margin, (int)pt.x - 3); i < Mathf.Min(width - margin, (int)pt.x + 3); i++)
            {
                for (int j = Mathf.Max(margin, (int)pt.y - 3); j < Mathf.Min(height - margin, (int)pt.y + 3); j++)
                {
                    if (i == (int)pt.x && j == (int)pt.y) continue;

                    Pixel p = background[i, j];

                    if (p.shape == null && p.color.IsColor(shape.type, precision))
                    {
                        n++;

                        p.shape = shape;

                        if (overridePixels == true)
                        {
                            levelData.textureTemp.SetPixel(i, j, bufferColor);
                        }

                        if (addVertex == true)
                        {
                            shape.AddPoint(new Point2D(i, j));

                            if (shape.nbPoints < 50) //At the biginning of the shape, let the average color evolve to avoid noisy colors
                            {
                                sum_c.r += p.color.r;
                                sum_c.g += p.color.g;
                                sum_c.b += p.color.b;

                                // While the shape has fewer than 50 points, its summed RGB is
                                // re-averaged whenever the queue length is a multiple of ten. The
                                // shape takes the averaged color's type when that type differs and
                                // is not INVALID, and later pixels are tested against the new
                                // type.
                                if (queue.Count % 10 == 0)
                                {
                                    pos_c.r = sum_c.r / shape.nbPoints;
                                    pos_c.g = sum_c.g / shape.nbPoints;
                                    pos_c.b = sum_c.b / shape.nbPoints;

                                    PW_Shape.SHAPE_TYPE new_color = pos_c.GetShapeColor();
                                    if (new_color != shape.type && new_color != PW_Shape.SHAPE_TYPE.INVALID)
                                    {
                                        shape.type = new_color;
                                        bufferColor = shape.GetColor();

                                    }
                                }
                            }
                        }

                        // Each pixel is claimed before it is queued, so no pixel enters the queue
                        // twice.
                        queue.Enqueue(new Vector2(i, j));
                    }
                }
            }
        } while (queue.Count > 0);


        if (overridePixels == true)
        {
            levelData.textureTemp.Apply();
        }

        return n;
    }

    /// <summary>
    /// Create a new PW_Shape
    /// </summary>
    /// <param name="color">Type of the shape</param>
    /// <param name="position">Default position of the shape</param>
    /// <returns>PW_Shape</returns>
    private PW_Shape CreateShape(PW_Shape.SHAPE_TYPE color, Vector2 position)
    {
        return new PW_Shape(position, color, levelData.textureBackground);
    }

    /// <summary>
    /// Remove the shapes having too few surface points
    /// </summary>
    private List<PW_Shape> CleanShapes(List<PW_Shape> newShapes)
    {

        // Removes shapes with ten surface points or fewer, in place. Decrementing ii after
        // RemoveAt makes the loop test the element that slid into the freed index.
        for (int ii = 0; ii < newShapes.Count; ii++)
        {
            PW_Shape shape = newShapes[ii];

            if (shape.surfacePt.Count <= 10)
            {
                newShapes.RemoveAt(ii--);
            }
        }
        
        return newShapes;
    }

    /// <summary>
    /// Uses the same in-place removal to drop shapes whose faces array is null or has fewer than
    /// two entries.
    /// </summary>
    private List<PW_Shape> CleanShapesFace(List<PW_Shape> newShapes)
    {

        for (int ii = 0; ii < newShapes.Count; ii++)
        {
            PW_Shape shape = newShapes[ii];
            if (shape.faces == null || shape.faces.Length <2)
            {
                newShapes.RemoveAt(ii--);
            }
        }
        
        return newShapes;
    }

  
    /// <summary>
    /// Builds the mesh for each triangulated shape, logging and skipping any null or faceless one.
    /// It then parents the shape and any mask under the page and shifts both by the page position.
    /// </summary>
    private void GenerateMeshes()
    {
        for (int ishape = 0; ishape < shapes.Count; ishape++)
        {
            PW_Shape shape = shapes[ishape];

            if (shape == null)
            {
                UnityEngine.Debug.LogError("GenerateMesh: Cannot generate mesh when no shape");
                continue;
            }

            if (shape.faces == null)
            {
                UnityEngine.Debug.LogError("GenerateMesh: Cannot generate mesh when no face set (Shape " + shape.type + ")");
                continue;
            }

            shape.GenerateMesh(true, COLLISION_TYPE.COL_2D_EDGE, false);


            if (shape.gameObject != null && page != null && page.gameObject != null)
            {
                shape.gameObject.transform.SetParent(page.gameObject.transform);
                shape.gameObject.transform.Translate(new Vector3(page.position.x, page.position.y, 0));


                if (shape.maskGameObject != null)
                {
                    shape.maskGameObject.transform.parent = page.gameObject.transform;
                    shape.maskGameObject.transform.Translate(new Vector3(page.position.x, page.position.y, 0));
                }
            }
        }
    }

    /// <summary>
    /// Sets each shape's z scale to the seconds elapsed since growTime, capped at 1, so at 0.4
    /// seconds the scale is 0.4. Reports done once a second has passed, or at once when there are
    /// no shapes; the scale is still written on that call.
    /// </summary>
    bool GrowMeshes()
    {
        bool done = shapes.Count == 0;

        float dt = Time.time - growTime;
        if (dt >= 1f)
        {
            dt = 1f;
            done = true;
        }
        for (int ishape = 0; ishape < shapes.Count; ishape++)
        {
            PW_Shape shape = shapes[ishape];
            GameObject obj = shape.gameObject;
            if (obj != null)
            {
                Vector3 s = obj.transform.localScale;
                obj.transform.localScale = new Vector3(s.x, s.y, dt);
            }
        }

        return done;
    }

    public override string ToString()
    {
        string s;
        // Indexed by shape type and sized so that INVALID, the last type counted, fits.
        int[] nb = new int[(int)PW_Shape.SHAPE_TYPE.INVALID + 1];

        for (int i = 0; i < shapes.Count; i++)
        {
            PW_Shape shape = shapes[i];

            if (shape != null)
            {
                nb[(int)shape.type]++;
            }
        }

        s = "FilenamePicture=" + filenamePicture + "\n";
        s += "Nb Shapes " + shapes.Count + "\n";
        s += " " + PW_Shape.SHAPE_TYPE.BLACK + "=" + nb[(int)PW_Shape.SHAPE_TYPE.BLACK] + "\n";
        s += " " + PW_Shape.SHAPE_TYPE.BLUE + "=" + nb[(int)PW_Shape.SHAPE_TYPE.BLUE] + "\n";
        s += " " + PW_Shape.SHAPE_TYPE.GREEN + "=" + nb[(int)PW_Shape.SHAPE_TYPE.GREEN] + "\n";
        s += " " + PW_Shape.SHAPE_TYPE.RED + "=" + nb[(int)PW_Shape.SHAPE_TYPE.RED] + "\n";
        s += " " + PW_Shape.SHAPE_TYPE.INVALID + "=" + nb[(int)PW_Shape.SHAPE_TYPE.INVALID] + "\n";

        return s;
    }

    /// <summary>
    /// Extract HSVL layers from RGB Color and put it in a fake B&W image
    /// </summary>
    public void DecomposeColors()
    {
        // Writes six grayscale layers (h, 1 - s, v, H, S, L) into textureBackground one after
        // another. Each overwrites the last, so only the L layer remains on the texture
        // afterwards.
        Color[] c0 = new Color[sizePixels];

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                float z = background[i, j].color.h;
                c0[i + j * width] = new Color(z, z, z);
            }
        }
        levelData.textureBackground.SetPixels(c0);
        levelData.textureBackground.Apply();

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                float z = 1 - background[i, j].color.s;
                c0[i + j * width] = new Color(z, z, z);
            }
        }
        levelData.textureBackground.SetPixels(c0);
        levelData.textureBackground.Apply();

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                float z = background[i, j].color.v;
                c0[i + j * width] = new Color(z, z, z);
            }
        }
        levelData.textureBackground.SetPixels(c0);
        levelData.textureBackground.Apply();

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                float z = background[i, j].color.H;
                c0[i + j * width] = new Color(z, z, z);
            }
        }
        levelData.textureBackground.SetPixels(c0);
        levelData.textureBackground.Apply();

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                float z = background[i, j].color.S;
                c0[i + j * width] = new Color(z, z, z);
            }
        }
        levelData.textureBackground.SetPixels(c0);
        levelData.textureBackground.Apply();

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                float z = background[i, j].color.L;
                c0[i + j * width] = new Color(z, z, z);
            }
        }
        levelData.textureBackground.SetPixels(c0);
        levelData.textureBackground.Apply();
    }

    /// <summary>
    /// Orders vectors by squared length scaled by 1000 and truncated to int, so lengths that differ
    /// by less than 0.001 after scaling compare equal.
    /// </summary>
    public class CompareColor : IComparer<Vector3>
    {
        public CompareColor()
        { 
        }
        public int Compare(Vector3 x, Vector3 y)
        {
            return (int)(x.sqrMagnitude * 1000f - y.sqrMagnitude * 1000f);
        }
    }

    /// <summary>
    /// Orders h, s, v vectors by v - s, scaled and truncated the same way.
    /// </summary>
    public class CompareColorZ : IComparer<Vector3>
    {
        public CompareColorZ()
        { 
        }
        public int Compare(Vector3 x, Vector3 y)
        {
            return (int)((x.z - x.y) * 1000f - (y.z - y.y) * 1000f);
        }
    }

    /// <summary>
    /// Re-enters parsing without INIT_STRUCTURE, so existing shapes and claimed pixels are kept and
    /// only unclaimed pixels can seed new regions.
    /// </summary>
    public void RestartParse()
    {
        step = STEP.PARSE_COLOR;
    }

    /// <summary>
    /// One grid cell: its working color and the region that claimed it, which is null while the
    /// cell is unclaimed.
    /// </summary>
    public class Pixel
    {
        public Pixel(PW_Color _color)
        {
            detected = -1000;
            color = _color;
            shape = null;
        }
        public PW_Color color;
        public PW_Shape shape;
        public int detected;
    }

    /// <summary>
    /// Detaches every pixel from its shape, and calls Clear on each shape before emptying the list.
    /// </summary>
    public void RemoveAllShapes()
    {
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                background[i, j].shape = null;
                for (int k = 0; k < shapes.Count; k++)
                {
                    shapes[k].Clear();
                }
                shapes.Clear();
            }
        }
    }

    /// <summary>
    /// Stages in the order Compute visits them; Compute handles only some of these values.
    /// </summary>
    public enum STEP
    {
        WAITING,
        READY,
        LOAD_IMAGE,
        CONVERT_IMAGE,
        STORE_BACKGROUNG_TEXTURE,
        EXTEND_BRIGHTNESS,
        COLOR_CORRECTION,
        INIT_STRUCTURE,
        PARSE_COLOR,
        PARSE_COLOR_DONE,
        WAITING_ANALYSE,
        COMPUTE_MESHES,
        SMOOTH_MESHES,
        CLEAN_MESHES,
        TRIANGULATE_MESHES,
        CLEAN_MESHES_FACES,
        GENERATE_MESHES,
        GROW_MESHES,
        SAVE,
        DONE,
        ERROR,
        NB_STATES
    }

    /// <summary>
    /// READY means the next sliced stage resets its cursor before working.
    /// </summary>
    public enum PARSING
    {
        READY,
        COMPUTE
    }
}
