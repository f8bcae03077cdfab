/*
 * Reads the Lua table at index into a nested dictionary, through LuaRunner.
 */
using System.Collections.Generic;
using UniLua;

public class GetFromLua
{
    public static Dictionary<object, object> GetAsMap(ILuaState lua, int index)
    {
        return LuaRunner.GetTable(lua, index);
    }
}
