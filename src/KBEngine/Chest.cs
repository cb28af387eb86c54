/*
 * Holds a fixed catalogue of seven chest kinds in a static table keyed by byte ids 1 to 7. The
 * setters are private, so the values come only from the initializer. A Chest made with the public
 * constructor has zeros, null and false. GetChest indexes the table directly, which is how Fleet
 * turns a server chest id into a Chest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LitJson;

namespace KBEngine
{
	public class Chest
	{
        /// <summary>
        /// Built once when the class is first used. The key always equals the Id inside each entry.
        /// </summary>
        static Dictionary<byte, Chest> _chests = new Dictionary<byte, Chest>()
		{
            {1, new Chest(){Id = 1, Name = "免費商船", Frequency = 3, CardAmount = 4, RareRate = 12f, SuperRate = 240f, HasCoin = true}},
            {2, new Chest(){Id = 2, Name = "小小商船", Frequency = 4, CardAmount = 8, RareRate = 10f, SuperRate = 200f, HasCoin = true}},
            {3, new Chest(){Id = 3, Name = "中中商船", Frequency = 5, CardAmount = 20, RareRate = 10f, SuperRate = 200f, HasCoin = true}},
            {4, new Chest(){Id = 4, Name = "大大商船", Frequency = 6, CardAmount = 30, RareRate = 8f, SuperRate = 160f, HasCoin = true}},
            {5, new Chest(){Id = 5, Name = "小型商船", Frequency = 6, CardAmount = 30, RareRate = 8f, SuperRate = 80f, HasCoin = false}},
            {6, new Chest(){Id = 6, Name = "中型商船", Frequency = 7, CardAmount = 60, RareRate = 5f,  SuperRate = 30f, HasCoin = false}},
            {7, new Chest(){Id = 7, Name = "大型商船", Frequency = 8, CardAmount = 120, RareRate = 5f,  SuperRate = 20f, HasCoin = false}},
		};

        public Chest()
        {
        }

        public static Chest GetChest(byte id)
        {
            // An id outside 1 to 7 throws KeyNotFoundException; there is no fallback chest.
            return _chests[id];
        }

        public int Id
        {
            get; private set;
        }

        public string Name
        {
            get; private set;
        }

        public int Frequency
        {
            get; private set;
        }

        public int CardAmount
        {
            get; private set;
        }

        public float RareRate
        {
            get; private set;
        }

        public float SuperRate
        {
            get; private set;
        }

        public bool HasCoin
        {
            get; private set;
        }

        public Sprite IconSprite
        {
            get
            {
                // For example, Id 3 loads "GameResource/Chest/3". The sprite is loaded again on
                // each read, and the result is null if no such sprite exists.
                var path = "GameResource/Chest/" + Id;

                return Resources.Load<Sprite>(path);
            }
        }
	}
}
