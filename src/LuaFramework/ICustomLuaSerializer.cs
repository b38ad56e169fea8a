namespace LuaFramework
{
	/// <summary>
	/// Denotes that a class should be serialized using a custom Lua Serializer.
	/// </summary>
	public interface ICustomLuaSerializer
	{
		/// <param name="luaWriter">Lua writer.</param>
		void Serialize(LuaWriter luaWriter);
	}
}
