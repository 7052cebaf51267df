using UnityEngine;
using System;

[Serializable]
public class PW_Object
{
    public enum TYPE // Do not rename, used for serialization
	{
		STATIC=0,			// D/!\ Do not rename
		ROTATE,
		SAVE_POINT,
		ENNEMI,
		WIN,
		COUNT,
		INVALID
	}

	[NonSerialized] TYPE _type = TYPE.INVALID;
	
    private string _typeStr;

	public Vector2Serializer startPosition;

	public float zoom;					// For Edition

	public float value1;				// Deprecated for Bonus
	public float value2;				// Deprecated for Bonus
	public float value3;				// Deprecated for Bonus
	
    public Texture2D texture;
    public PW_Shape shape;

	// Serialisation
	public static TYPE GetType(string typeStr)
	{
		for(TYPE type=TYPE.STATIC; type<TYPE.COUNT; type++)
		{
			if(typeStr == type.ToString())
			{
				return type;
			}
		}
		
		return TYPE.INVALID;
	}
	
	public TYPE type
	{ 
		get
		{
			if(_type == TYPE.INVALID)
			{
				_type = GetType(_typeStr);
			}
			
			return _type;
		}
        
        set
        {
            _typeStr = value.ToString();
            _type = value;
        }
	}
}
