using System.Collections;
using UniLua;

public class PushToLua
{
    /// <summary>
    /// Pushes one value: a bool, a number, a string, a dictionary as a table, or any other object
    /// as light userdata.
    /// </summary>
    public static void Push(ILuaState lua, object value)
    {
        if (value == null)
            lua.PushNil();
        else if (value is bool)
            lua.PushBoolean((bool)value);
        else if (value is string)
            lua.PushString((string)value);
        else if (value is float || value is double || value is int || value is long)
            lua.PushNumber(System.Convert.ToDouble(value));
        else if (value is IDictionary)
        {
            lua.NewTable();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                Push(lua, entry.Key);
                Push(lua, entry.Value);
                lua.SetTable(-3);
            }
        }
        else
            lua.PushLightUserData(value);
    }
}
