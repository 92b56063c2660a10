using System;
using System.Collections.Generic;
using PRIRORA.CyrefenProperties;
using PRIRORA.Severity;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A node of the view model tree a remote client sees: named child view models, properties
	/// (whose remote edits arrive through their DeserializeThis) and actions.
	/// </summary>
	public abstract class CyrefenViewModel
	{
		public static SeverityTraceSource Trace { get; } = new SeverityTraceSource("CyrefenViewModel");

		private readonly Dictionary<string, CyrefenViewModel> m_childViewModels = new Dictionary<string, CyrefenViewModel>();
		private readonly Dictionary<string, BaseCyrefenProperty> m_properties = new Dictionary<string, BaseCyrefenProperty>();
		private readonly Dictionary<string, Action> m_actions = new Dictionary<string, Action>();

		public IReadOnlyDictionary<string, CyrefenViewModel> ChildViewModels => m_childViewModels;

		public IReadOnlyDictionary<string, BaseCyrefenProperty> Properties => m_properties;

		public IReadOnlyDictionary<string, Action> Actions => m_actions;

		protected void AddChildViewModel(CyrefenViewModel childViewModel, string name)
		{
			m_childViewModels.Add(name, childViewModel);
		}

		protected void AddProperty(BaseCyrefenProperty property, string name)
		{
			m_properties.Add(name, property);
		}

		protected void AddAction(Action action, string name)
		{
			m_actions.Add(name, action);
		}
	}
}
