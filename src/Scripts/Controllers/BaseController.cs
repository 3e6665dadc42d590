using UnityEngine;
using System.Collections.Generic;
using static GameUtils;

public class BaseController : UnitySingleton<BaseController> {
	
	private Dictionary<BaseID, GameObject> bases = new Dictionary<BaseID, GameObject>();
	
	public Dictionary<BaseID, GameObject> Bases {
		get { return this.bases; }
	}
	
	// TODO(issue 4)
}
