// Stand-in for the UniLua interpreter: its ILuaState stack interface over the MoonSharp
// interpreter. A C# function called from Lua sees its arguments as the stack (index 1 is the
// first) and its results are taken from the top. Light userdata carries the C# object itself.
using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace UniLua
{
    public delegate int CSharpFunctionDelegate(ILuaState lua);

    public enum LuaType
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    public interface ILuaState
    {
        int GetTop();
        void Pop(int n);
        void GetField(int index, string key);
        void SetTable(int index);
        void SetGlobal(string name);
        void NewTable();
        bool Next(int index);
        LuaType Type(int index);
        bool IsNoneOrNil(int index);
        object ToUserData(int index);
        string ToString(int index);
        bool ToBoolean(int index);
        double ToNumber(int index);
        int ToInteger(int index);
        void PushNil();
        void PushBoolean(bool b);
        void PushNumber(double n);
        void PushString(string s);
        void PushLightUserData(object o);
        void PushCSharpFunction(CSharpFunctionDelegate f);
        int Error(string message);
        void DoString(string chunk, string chunkName);
    }

    public static class LuaAPI
    {
        public static ILuaState NewState()
        {
            // MoonSharp takes the UnityEngine stand-in for the engine and prints that its Unity
            // script loader failed; no script is loaded through it, so that line is silenced.
            System.IO.TextWriter output = Console.Out;
            Console.SetOut(System.IO.TextWriter.Null);
            try
            {
                return new LuaState(new Script(), new List<DynValue>());
            }
            finally
            {
                Console.SetOut(output);
            }
        }
    }

    internal class LuaState : ILuaState
    {
        private readonly Script mScript;
        private readonly List<DynValue> mStack;

        internal LuaState(Script script, List<DynValue> stack)
        {
            mScript = script;
            mStack = stack;
        }

        private int Abs(int index)
        {
            // Negative indexes count from the top, so -1 is the top. Lua's pseudo-indices, such as
            // the registry index, are not recognised here; they land out of range and read as nil
            // in At or as LUA_TNONE in Type.
            return index < 0 ? mStack.Count + index + 1 : index;
        }

        private DynValue At(int index)
        {
            int i = Abs(index);
            return i >= 1 && i <= mStack.Count ? mStack[i - 1] : DynValue.Nil;
        }

        public int GetTop()
        {
            return mStack.Count;
        }

        public void Pop(int n)
        {
            mStack.RemoveRange(mStack.Count - n, n);
        }

        public void GetField(int index, string key)
        {
            DynValue t = At(index);
            if (t.Type != DataType.Table)
                throw new ScriptRuntimeException("attempt to index a " + t.Type.ToLuaTypeString() + " value");
            // Reads the table raw and throws for a value that is not a table, where Lua's getfield
            // would also consult __index metamethods.
            mStack.Add(t.Table.Get(key));
        }

        public void SetTable(int index)
        {
            Table t = At(index).Table;
            // A raw set with no __newindex: the key is the second value from the top and the value
            // is the top, and both are popped afterwards, as in Lua.
            t.Set(At(-2), At(-1));
            Pop(2);
        }

        public void SetGlobal(string name)
        {
            mScript.Globals.Set(name, At(-1));
            Pop(1);
        }

        public void NewTable()
        {
            mStack.Add(DynValue.NewTable(mScript));
        }

        // Pops a key and pushes the next key and its value; at the end pushes nothing.
        public bool Next(int index)
        {
            Table t = At(index).Table;
            TablePair? pair = t.NextKey(At(-1));
            Pop(1);
            if (pair == null || pair.Value.Key.IsNil())
                return false;
            mStack.Add(pair.Value.Key);
            mStack.Add(pair.Value.Value);
            return true;
        }

        public LuaType Type(int index)
        {
            int i = Abs(index);
            if (i < 1 || i > mStack.Count)
                return LuaType.LUA_TNONE;
            switch (mStack[i - 1].Type)
            {
                case DataType.Nil:
                case DataType.Void:
                    return LuaType.LUA_TNIL;
                case DataType.Boolean:
                    return LuaType.LUA_TBOOLEAN;
                case DataType.Number:
                    return LuaType.LUA_TNUMBER;
                case DataType.String:
                    return LuaType.LUA_TSTRING;
                case DataType.Table:
                    return LuaType.LUA_TTABLE;
                case DataType.Function:
                case DataType.ClrFunction:
                    return LuaType.LUA_TFUNCTION;
                case DataType.UserData:
                    // Every userdata, full or light, reports as light userdata here, where Lua
                    // gives LUA_TUSERDATA for full userdata.
                    return LuaType.LUA_TLIGHTUSERDATA;
                default:
                    return LuaType.LUA_TTHREAD;
            }
        }

        public bool IsNoneOrNil(int index)
        {
            return Type(index) <= LuaType.LUA_TNIL;
        }

        public object ToUserData(int index)
        {
            DynValue v = At(index);
            return v.Type == DataType.UserData ? v.UserData.Object : null;
        }

        public string ToString(int index)
        {
            DynValue v = At(index);
            if (v.Type == DataType.String)
                return v.String;
            // A number is returned as text but its stack slot is left a number, unlike Lua's
            // tolstring, which converts the value on the stack itself.
            if (v.Type == DataType.Number)
                return v.ToPrintString();
            return null;
        }

        public bool ToBoolean(int index)
        {
            return At(index).CastToBool();
        }

        public double ToNumber(int index)
        {
            double? n = At(index).CastToNumber();
            return n.HasValue ? n.Value : 0;
        }

        public int ToInteger(int index)
        {
            return (int)ToNumber(index);
        }

        public void PushNil()
        {
            mStack.Add(DynValue.Nil);
        }

        public void PushBoolean(bool b)
        {
            mStack.Add(DynValue.NewBoolean(b));
        }

        public void PushNumber(double n)
        {
            mStack.Add(DynValue.NewNumber(n));
        }

        public void PushString(string s)
        {
            mStack.Add(s == null ? DynValue.Nil : DynValue.NewString(s));
        }

        public void PushLightUserData(object o)
        {
            mStack.Add(o == null ? DynValue.Nil : UserData.Create(o, LightUserData.Descriptor));
        }

        public void PushCSharpFunction(CSharpFunctionDelegate f)
        {
            mStack.Add(DynValue.NewCallback((context, args) =>
            {
                LuaState state = new LuaState(mScript, new List<DynValue>(args.GetArray()));
                int results;
                try
                {
                    results = f(state);
                }
                catch (InterpreterException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new ScriptRuntimeException(ex.ToString());
                }
                if (results == 0)
                    return DynValue.Void;
                return DynValue.NewTuple(state.mStack.GetRange(state.mStack.Count - results, results).ToArray());
            }, f.Method.Name));
        }

        // Raises a Lua error carrying the message; pcall catches it.
        public int Error(string message)
        {
            throw new ScriptRuntimeException(message);
        }

        public void DoString(string chunk, string chunkName)
        {
            mScript.DoString(chunk, null, chunkName);
        }
    }

    // Light userdata: the object itself, with no fields or methods seen from Lua.
    internal class LightUserData : IUserDataDescriptor
    {
        internal static readonly LightUserData Descriptor = new LightUserData();

        public string Name { get { return "userdata"; } }
        public System.Type Type { get { return typeof(object); } }
        public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing) { return null; }
        public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing) { return false; }
        public string AsString(object obj) { return obj.ToString(); }
        public DynValue MetaIndex(Script script, object obj, string metaname) { return null; }
        public bool IsTypeCompatible(System.Type type, object obj) { return type.IsInstanceOfType(obj); }
    }
}
