//-------------------------------------------------------------
// CommanderInfo.cs
//-------------------------------------------------------------
using UnityEngine;

public class CommanderInfo {

	#region private
		private EnemyCommander	_enemyCommander;
		private int _level;
		private int _hp;
		private int _handSize;
		/// <summary>
		/// The name starts as an empty string rather than null, so reading it before assignment
		/// gives an empty string.
		/// </summary>
		private string _name = string.Empty;
		/// <summary>
		/// Each instance allocates its own nine-element array with every entry zero until set.
		/// </summary>
		private int[] _meta = new int[9];
	#endregion

	/// <summary>
	/// The constructor sets nothing, so level, hp and handSize start at zero and enemyCommander at
	/// null.
	/// </summary>
	public CommanderInfo() {
	}

	public string name { get {return _name; } set { _name = value; } }
	public EnemyCommander enemyCommander { get { return _enemyCommander; } set { _enemyCommander = value; } }
	public int level { get { return _level; } set { _level = value; } }
	public int hp { get { return _hp; } set { _hp = value; } }
	public int handSize { get { return _handSize; } set { _handSize = value; } }
	/// <summary>
	/// The getter hands out the array itself, so writes to its elements change this object; the
	/// setter accepts an array of any length, or null.
	/// </summary>
	public int[] meta { get { return _meta; } set { _meta = value; } }
}
