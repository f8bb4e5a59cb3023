/*
 * String key-value pairs; TripleKeyVal adds Value2, and the Last subclasses only add distinct
 * types.
 */
namespace VidHacker_Common.Model;

public class KeyVal
{
    public string Key { get; set; }
    public string Value { get; set; }
}

public class LastKeyVal : KeyVal
{
}

public class TripleKeyVal : KeyVal
{
    public string Value2 { get; set; }
}

public class LastTripleKeyVal : TripleKeyVal
{
}
