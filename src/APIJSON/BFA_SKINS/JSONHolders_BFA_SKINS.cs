/*
 * Serializable data holders for server responses that list aircraft skins or return one bought
 * skin. The list type also has helpers to find a skin by id and to append a skin only when its id
 * is new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using APIJSON.GLOBAL;

namespace APIJSON.BFA_SKINS
{
	[Serializable]
	public class SkinsListResult : BaseMessage
	{
		public Skin[] aircraftSkinList;

        public WeakReference GetSkinWithID(int id)
        {
            // The skin is wrapped in a WeakReference whose Target is null when no id matches,
            // since FirstOrDefault returns null for a missing reference type.
            return new WeakReference(aircraftSkinList.FirstOrDefault(skin => skin.id == id));
        }

        public void AddSkin(int id, string picturePath)
        {
            // Adding an id that is already present does nothing, so ids in the list stay unique.
            if (aircraftSkinList.Where(x => x.id == id).Count() == 0)
            {
                Skin skin = new Skin();

                skin.id = id;
                skin.picturePath = new FullPicturePath(picturePath);

                // Arrays have a fixed size, so the array is copied into a list, the new skin is
                // appended, and a new array replaces the field.
                aircraftSkinList = new List<Skin>(aircraftSkinList) { skin }.ToArray();
            }
        }
    }

    [Serializable]
    public class SkinBuyResult : BaseMessage
    {
        public Skin skin;
    }

    [Serializable]
    public class Skin
    {
        public int id;
        public FullPicturePath picturePath;
    }
}
