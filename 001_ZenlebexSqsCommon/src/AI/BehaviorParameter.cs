namespace Zenlebex.Sqs.Common.AI
{
	public delegate bool ConditionHandler(BehaviorParameterCollection parameters);

	public class BehaviorParameter
	{
		public string Name { get; private set; }
		public object Value { get; private set; }

		public BehaviorParameter(string name, object value)
		{
			Name = name;
			Value = value;
		}
	}

	/// <summary>
	/// The parameters a node was given in its tree. A missing name reads as null.
	/// </summary>
	public class BehaviorParameterCollection
	{
		private BehaviorParameter[] _parameters;

		public BehaviorParameterCollection(BehaviorParameter[] parameters)
		{
			_parameters = parameters;
		}

		public object this[string name]
		{
			get { return GetValue(name); }
		}

		public object GetValue(string name)
		{
			foreach (BehaviorParameter parameter in _parameters)
			{
				if (parameter.Name == name)
				{
					return parameter.Value;
				}
			}
			return null;
		}
	}
}
