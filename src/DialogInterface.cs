public enum DialogInterface
{
    Positive = -1,	// Typical BUTTON_POSITIVE = -1;
    Negative = -2,	// Typical BUTTON_NEGATIVE = -2;
    Neutral = -3	// Typical BUTTON_NEUTRAL = -3;
};
