/*
 * Model array with a linear id lookup wrapping the first match, or null, in a new WeakReference.
 */
using System;
using System.Linq;
using APIJSON.GLOBAL;

namespace APIJSON.BFA_MODEL
{
	[Serializable]
	public class ModelsListResult : BaseMessage
	{
		public Model[] modelList;

		public WeakReference GetModelWithId(int id)
		{
			return new WeakReference(modelList.FirstOrDefault((Model model) => model.id == id));
		}
	}
}
