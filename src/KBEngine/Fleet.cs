/*
 * Client-side snapshot of one fleet slot, built from a server dictionary. SetAttribute unboxes
 * each key with an exact cast, so the boxed values must already be byte or double, or
 * InvalidCastException is thrown. A missing key throws KeyNotFoundException. The chest byte is
 * resolved through Chest.GetChest.
 */
using UnityEngine;

using System.Collections.Generic;

namespace KBEngine
{
    public class Fleet
    {
        public Fleet(Dictionary<string, object> value)
        {
            SetAttribute(value);
        }

        public byte Id
        {
            get; private set;
        }

        public Chest Chest
        {
            get; private set;
        }

        public byte KeyAmount
        {
            get; private set;
        }

        public byte UnlockAmount
        {
            get; private set;
        }

        public byte AdAmount
        {
            get; private set;
        }

        public double StartTime
        {
            get; private set;
        }

        public double Time
        {
            get; private set;
        }

        public bool IsSatisfied
        {
            get
            {
                // True once KeyAmount reaches UnlockAmount. For example, 3 keys with 3 needed
                // gives true, and 2 gives false.
                return KeyAmount >= UnlockAmount;
            }
        }

        public void SetAttribute(Dictionary<string, object> value)
        {
            this.Id = (byte)value["id"];
            this.Chest = Chest.GetChest((byte)value["chest"]);
            this.KeyAmount = (byte)value["keyAmount"];
            this.UnlockAmount = (byte)value["unlockAmount"];
            this.AdAmount = (byte)value["adAmount"];
            this.StartTime = (double)value["startTime"];
            this.Time = (double)value["time"];
        }
    }
}
