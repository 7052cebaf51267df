/*
 * Represents one page of a PW_Level. The serialized part holds the page position, its border
 * flags, the backscreen style and colour, and the URLs of its images and data. The non-serialized
 * part holds the loaded PW_PageData and the GameObjects built from it. GenerateMeshes instantiates
 * the screen prefab, turns the border blocks on or off, chooses the screen texture, has pageData
 * build the meshes, then parents the shapes and registers them with the level. ClearData and
 * ClearMeshes undo this, and the get*Data methods encode textures to PNG bytes on demand.
 */
using System;
using UnityEngine;

[Serializable]
public class PW_Page
{
	/// <summary>
	/// Bit flags that can be combined. For example, TOP | LEFT = 9 shows the top and left border
	/// blocks.
	/// </summary>
	[Flags]
	public enum BLOCK
	{
		NONE				= 0,
		TOP					= (1 << 0),
		RIGHT				= (1 << 1),
		BOTTOM				= (1 << 2),
		LEFT				= (1 << 3)
	}

	/// <summary>
	/// Values from PAPER to ABSTRACT are sprite backscreens. _UNI is a plain colour, and NONE or
	/// _CUSTOM use textures held in pageData.
	/// </summary>
	public enum BACKSCREEN_TYPE // _TYPE because makes it hidden in editor
	{
		NONE=0,
		_CUSTOM,
		_UNI,
		PAPER,
		DECO,
		BOARD,
		ROSE,
		ABSTRACT,

		COUNT,
		INVALID
	};

	// Local files are stocked with the page (But if local file empty, data can be downloaded)
	public String 				backgroundUrl;
	public String 				backscreenUrl;
	public String 				dataUrl;
	
	public BACKSCREEN_TYPE		backscreenType;
	public PW_Color				backscreenColor = new PW_Color();

	public BLOCK				block;
	public Vector2Serializer	position;
	
	// This is only used when downloaded
	[NonSerialized] public byte[]			backgroundData;
	[NonSerialized] public byte[]			backscreenData;

	// Not serialized, should not be stocked in file, otherwise this will cause
	// the loop a->b and p->a
	[NonSerialized] public PW_Level 		level;
	[NonSerialized] public PW_PageData		pageData;
    [NonSerialized] public GameObject		gameObject; // On ecran background
	[NonSerialized] public GameObject		screen;

	[NonSerialized]	public const float		PAGE_SIZE = 195.0f;

	public PW_Page()
	{
	}

	/// <summary>
	/// Adds itself to the level's page list, so pages created this way are already attached. A null
	/// level leaves the page detached.
	/// </summary>
	public PW_Page(PW_Level _level)
	{
		if(_level != null)
		{
			level = _level;
			level.pages.Add(this);
		}
	}

	/// <summary>
	/// Copies the serialized settings and the cached bytes, but not level, pageData or the
	/// GameObjects. The byte arrays are shared with the source page, not duplicated.
	/// </summary>
	public PW_Page(PW_Page page)
	{
		position = page.position;
		backgroundUrl = page.backgroundUrl;
		backscreenUrl = page.backscreenUrl;
		dataUrl = page.dataUrl;

		block = page.block;

		backscreenType = page.backscreenType;
		backscreenColor = page.backscreenColor;

		backgroundData = page.backgroundData;
		backscreenData = page.backscreenData;
	}

	// Serialisation
	public static BACKSCREEN_TYPE GetScreenType(string screenTypeStr)
	{
		for(BACKSCREEN_TYPE type=BACKSCREEN_TYPE.NONE; type<BACKSCREEN_TYPE.COUNT; type++)
		{
			if(screenTypeStr == type.ToString())
			{
				return type;
			}
		}
		
		// An unknown name maps to NONE, not INVALID.
		return BACKSCREEN_TYPE.NONE;
	}

    #region clean

    /// <summary>
    /// The page's GameObjects are destroyed only when pageData is loaded. With no pageData, the
    /// method does nothing.
    /// </summary>
    public void ClearData()
    {
        if (pageData != null)
        {
            pageData.Clear();
            pageData = null;

            if (gameObject != null)
            {
                MonoBehaviour.Destroy(gameObject);
                gameObject = null;
            }

            if (screen != null)
            {
                MonoBehaviour.Destroy(screen);
                screen = null;
            }
        }
    }

    /// <summary>
    /// Keeps pageData but drops its meshes, and destroys the page object, because it cannot be used
    /// without them.
    /// </summary>
    public void ClearMeshes()
    {
        if (pageData != null)
        {
            pageData.ClearMeshes();

            // page gameObject is unusable without its data -> destroy it
            if (gameObject != null)
            {
                MonoBehaviour.Destroy(gameObject);
                gameObject = null;
            }
        }
    }

    #endregion

	/// <summary>
	/// Requires children named Block_Top, Block_Right, Block_Bottom and Block_Left on the prefab.
	/// Each is active exactly when its flag is set in block.
	/// </summary>
	private void SetBorderBlock(GameObject gameObjectScreen)
	{
        GameObject block;
		
		block = gameObjectScreen.transform.Find("Block_Top").gameObject;
		block.SetActive((this.block & (PW_Page.BLOCK.TOP)) == (PW_Page.BLOCK.TOP));
		block = gameObjectScreen.transform.Find("Block_Right").gameObject;
		block.SetActive((this.block & (PW_Page.BLOCK.RIGHT)) == (PW_Page.BLOCK.RIGHT));
		block = gameObjectScreen.transform.Find("Block_Bottom").gameObject;
		block.SetActive((this.block & (PW_Page.BLOCK.BOTTOM)) == (PW_Page.BLOCK.BOTTOM));
		block = gameObjectScreen.transform.Find("Block_Left").gameObject;
		block.SetActive((this.block & (PW_Page.BLOCK.LEFT)) == (PW_Page.BLOCK.LEFT));
	}

    /// Generate shapes from the pageData loaded from the json file or done using the editor
    public bool GenerateMeshes(int pageIndex, COLLISION_TYPE collisonType = COLLISION_TYPE.COL_2D_POLYGON)
	{
        // Returns false when no page data is loaded. Otherwise it returns the result of
        // pageData.GenerateMeshes, whatever happens with the prefab.
        if (pageData == null)
            return false;

        // Generate the page through a prefab
        if (gameObject == null)
		{
			// Each page gets a z offset of pageIndex * 0.02 (page 3 sits at z = 0.06), and an
			// existing object is reused.
			gameObject = MonoBehaviour.Instantiate(Game.instance.ecran, new Vector3(position.x, position.y, (float)pageIndex*0.02f), Game.instance.ecran.transform.rotation);

            if (gameObject != null)
            {
                // The object is named by its page index so that InstantiateEcran can find and
                // replace it with GameObject.Find.
                gameObject.name = "" + pageIndex;

                SetBorderBlock(gameObject);
            }
        }
        
        // Check the background or render with texture
        if (gameObject != null)
        {
            screen = gameObject.transform.Find ("Ecran").gameObject;

            // set background from data
            if (pageData.textureBackscreen != null)
            {
                // A backscreen texture held in pageData takes priority over backscreenType, and it
                // is shown untinted.
                screen.GetComponent<Renderer>().material.mainTexture = pageData.textureBackscreen;
                screen.GetComponent<Renderer>().material.color = Color.white;
            }
            else
            {
                // uni backscreen
                if(backscreenType == BACKSCREEN_TYPE._UNI)
                {
                    // _UNI shows a flat colour with no texture.
                    screen.GetComponent<Renderer>().material.mainTexture = null;
                    screen.GetComponent<Renderer>().material.color = backscreenColor.GetColor();
                }
                // texture backscreen
                else if(backscreenType>BACKSCREEN_TYPE._UNI && backscreenType < BACKSCREEN_TYPE.COUNT)
                {
                    // PAPER through ABSTRACT use the game's sprite tinted with backscreenColor. If
                    // no sprite is found, the material keeps its current texture.
                    screen.GetComponent<Renderer>().material.color = backscreenColor.GetColor();

                    Sprite sprite = Game.instance.GetBackscreenSprite(backscreenType);
                    if(sprite!=null)
                        screen.GetComponent<Renderer>().material.mainTexture = sprite.texture;
                }
                else
                {
                    // set background
                    screen.GetComponent<Renderer>().material.mainTexture = pageData.textureBackground;
                    // NONE, or _CUSTOM with no texture loaded, falls back to the background
                    // texture, shown untinted.
                    screen.GetComponent<Renderer>().material.color = Color.white;
                }
            }
		}

		// Check the data
		bool success = pageData.GenerateMeshes(new Vector3(position.x, position.y), collisonType, (backscreenType==BACKSCREEN_TYPE.NONE));

        // Generate the shapes
        int i=0;
		// i counts only valid shapes, so names are numbered without gaps: for example
		// "<type>-2-0", "<type>-2-1" on page 2. Each shape is also registered with level, so level
		// must be set.
		foreach(var shape in pageData.shapes)
		{
			if(shape != null && shape.type != PW_Shape.SHAPE_TYPE.INVALID)
			{
				if(shape.gameObject != null)
				{
					shape.gameObject.transform.parent = this.gameObject.transform;
					shape.gameObject.name = shape.type+"-"+pageIndex+"-"+i;
				}

				if(shape.maskGameObject != null)
				{
					shape.maskGameObject.transform.parent = this.gameObject.transform;
					shape.maskGameObject.name = "MASK-"+pageIndex+"-"+i;
				}

				// Record reconstructed object to have it in the editor
				level.RegisterShapeRecon(shape);

				i++;
			}
		}
        
        return success;
	}

	/// <summary>
	/// Encodes the background to PNG once and caches the bytes. Later texture changes are not
	/// re-encoded unless backgroundData is cleared.
	/// </summary>
	public byte[] getBackgroundData()
	{
        if (backgroundData == null)
        {
            if (pageData.textureBackground != null)
                backgroundData = pageData.textureBackground.EncodeToPNG();
        }
		return backgroundData;
	}

	public byte[] getLevelBackscreenData()
	{
		// Only a _CUSTOM backscreen has bytes of its own. Colour and sprite backscreens return
		// null, since they can be rebuilt from backscreenType and the colour.
		if(backscreenType == BACKSCREEN_TYPE._CUSTOM)
        {
            if (backscreenData == null)
			{
                if (pageData.textureBackscreen != null)
                    backscreenData = pageData.textureBackscreen.EncodeToPNG();
            }
			return backscreenData;
		}
		
		return null;
	}

	public byte[] getLevelData()
	{
		return pageData.getData();
	}

	public void InstantiateEcran(Vector3 gameObjectPosition)
	{
		// The index string matches the name that GenerateMeshes gives the page object, so an old
		// instance of this page is destroyed before a new one is made.
		string pageIndex = level.FindPageIndex(this).ToString();
		if(pageIndex != String.Empty)
		{
			GameObject oldObject = GameObject.Find(pageIndex);
			if(oldObject != null)
			{
			    MonoBehaviour.Destroy(oldObject);
			}
			
			gameObject = MonoBehaviour.Instantiate(Game.instance.ecran, gameObjectPosition, Game.instance.ecran.transform.rotation);
			gameObject.name = pageIndex;
			
			screen = gameObject.transform.Find("Ecran").gameObject;
			screen.GetComponent<Renderer>().material = screen.GetComponent<Renderer>().sharedMaterial;

            SetBorderBlock(gameObject);
		}
	}

	public void SetBackscreen(Texture2D texture)
	{
		if (pageData != null)
		{
			// The texture is stored in pageData so that a later GenerateMeshes still picks it up.
			// A live screen is updated immediately, tinted with backscreenColor.
			pageData.textureBackscreen = texture;
		}

		if(screen != null)
		{
			screen.GetComponent<Renderer>().material.mainTexture = texture;
			screen.GetComponent<Renderer>().material.color = backscreenColor.GetColor();
		}
	}

	public Collider GetCollider()
	{
		if(gameObject == null)
		{
			return null;
		}

		return gameObject.GetComponent<Collider>();
	}

	/// <summary>
	/// Cache images live in the level type's folder as "&lt;level id&gt;_&lt;page index&gt;.png".
	/// For example, page 1 of a CLOUD level gives CLOUD/&lt;id&gt;_1.png. The result is empty when
	/// the page has no level or is not in its level's page list.
	/// </summary>
	public string GetImageCacheFilename()
	{
		if(level == null)
		{
			return String.Empty;
		}

		int index = level.FindPageIndex(this);
		if(index != -1)
		{
			string path = PW_ListLevels.GetPath(level.type);
			return path+level._id+'_'+index+".png";
		}
		return String.Empty;
	}

	public void AddBloc(PW_Bloc.TYPE type)
	{
		// Without loaded page data, the call does nothing.
		if(pageData != null)
		{
			pageData.AddBloc(type);
		}
	}

	public override string ToString()
	{
		string str = string.Empty;


		str += "pageData : \t"+(pageData!=null?"LOADED":"NULL")+"\n";
		if(pageData != null)
		{
			str += "pageData.textureBackground : \t"+(pageData.textureBackground!=null?"LOADED":"NULL")+"\n";
			str += "pageData.textureBackscreen : \t"+(pageData.textureBackscreen!=null?"LOADED":"NULL")+"\n";
		}

		str += "backgroundUrl : \t"+backgroundUrl+"\n";
		str += "backscreenUrl : \t"+backscreenUrl+"\n";
		str += "dataUrl : \t"+dataUrl+"\n";
		
		str += "backscreenType : \t"+backscreenType+"\n";
		str += "backscreenColor : \t"+backscreenColor.ToHex()+"\n";
		
		str += "block : \t"+block+"\n";
		str += "position : \t"+position.ToString()+"\n";

		return str;
	}
}
