/*
 * Plain serializable data classes that describe boot actions: a list of named actions, each with
 * its named dependencies and a flag saying whether to wait for completion.
 */
using System.Collections.Generic;
namespace welvalin.welvalin.core {
    [System.Serializable]
    public class Dependencies
    {
		public string name = string.Empty;
	}

	[System.Serializable]
	public class BootActionDefinitionJson
    {
		public string name = string.Empty;
		public List<Dependencies> dependencies  = new List<Dependencies>();
		public bool waitForCompletion;
    }

	[System.Serializable]
	public class BootActionsJson {
		public List<BootActionDefinitionJson> actionsList = new List<BootActionDefinitionJson>();
	}
}
