// Stand-in for the LuaFramework package's LuaWriter: src names it only as a parameter type
// (ICustomLuaSerializer.Serialize); nothing writes Lua here.
namespace LuaFramework
{
	public class LuaWriter { }
}
