using System;
using System.Collections.Generic;
using UniLua;
using UnityEngine;

/// <summary>
/// Owns the one Lua state. Lua gets one global, AddForm(prefabName).
/// </summary>
public class LuaRunner
{
    private static ILuaState mLua;

    public static ILuaState Lua
    {
        get
        {
            if (mLua == null)
            {
                mLua = LuaAPI.NewState();
                mLua.PushCSharpFunction(FormManager.AddForm);
                mLua.SetGlobal("AddForm");
            }
            return mLua;
        }
    }

    /// <summary>
    /// Runs a chunk; an error in it is logged.
    /// </summary>
    public static bool Run(string chunk, string chunkName)
    {
        try
        {
            Lua.DoString(chunk, chunkName);
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("Lua error in " + chunkName + ": " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// A failed condition raises a Lua error carrying the message.
    /// </summary>
    public static void Assert(ILuaState lua, bool condition, string message)
    {
        if (!condition)
            lua.Error(message);
    }

    /// <summary>
    /// The Lua table at index, nested tables included. Numbers come as double, other values as
    /// they are.
    /// </summary>
    public static Dictionary<object, object> GetTable(ILuaState lua, int index)
    {
        if (index < 0)
            index = lua.GetTop() + index + 1;
        Dictionary<object, object> map = new Dictionary<object, object>();
        lua.PushNil();
        while (lua.Next(index))
        {
            map[GetValue(lua, -2)] = GetValue(lua, -1);
            lua.Pop(1);
        }
        return map;
    }

    private static object GetValue(ILuaState lua, int index)
    {
        switch (lua.Type(index))
        {
            case LuaType.LUA_TBOOLEAN:
                return lua.ToBoolean(index);
            case LuaType.LUA_TNUMBER:
                return lua.ToNumber(index);
            case LuaType.LUA_TSTRING:
                return lua.ToString(index);
            case LuaType.LUA_TTABLE:
                return GetTable(lua, index);
            case LuaType.LUA_TLIGHTUSERDATA:
                return lua.ToUserData(index);
            default:
                return null;
        }
    }
}
