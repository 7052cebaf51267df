/// <summary>
/// User roles stored as integers from 0, with COUNT last.
/// </summary>
public enum USER_ROLE
{
    USER = 0,
    USER_FREE,
    ADMIN,
    MODERATOR,
    BANNED,
    GUEST ,
    COUNT
};
