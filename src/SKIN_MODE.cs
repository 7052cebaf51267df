public enum SKIN_MODE
{
    TEXTURES = 0 ,
    OBJECT = 1
}
