/*
 * Issues unsigned IDs from a list of already-issued values. Each new ID is the first number after
 * the most recent entry that the list does not contain, starting at 1. Once the list grows past
 * 65535 entries, it keeps only the newest 32767, adds the lowest free ID, and continues counting
 * from there, so earlier IDs can be reused.
 */
using System.Collections.Generic;

namespace Zenlebex.Sqs.Common.Class
{
    public class GUidGenerator
    {
        private const int MAX_CONTAIN_AMOUNT = 65535;
        private List<uint> _guids;

        public GUidGenerator ()
        {
            _guids = new List<uint>();
        }

        public uint NewGuid()
        {
            if(_guids.Count > MAX_CONTAIN_AMOUNT)
            {
                _ReloadGuidsWhenOverflow();
            }

            uint newGuid = _GetUID(_guids.Count == 0 ? 0 : _guids[_guids.Count - 1]);
            _guids.Add(newGuid);

            return newGuid;
        }

        private void _ReloadGuidsWhenOverflow()
        {
            // Trims from the front, where the oldest entries are, until 32767 remain. For example,
            // a list of 65536 entries loses 32769.
            while (_guids.Count > 0 && _guids.Count > MAX_CONTAIN_AMOUNT >> 1)
            {
                _guids.Remove(_guids[0]);
            }

            _guids.Add(_GetUID(0));
        }

        private string _GuidStr()
        {
            string str = "";
            string split = "";
            for (int i = 0; i < _guids.Count; i++ )
            {
                str = str + split + _guids[i].ToString();
                split = ",";
            }
            return str;
        }

        private uint _GetUID(uint val)
        {
            uint aInt;
            uint bInt = val;

            do
            {
                // Returns the smallest value above val that is not already in the list.
                aInt = ++bInt;
            } while (_guids.Contains(aInt));

            return aInt;
        }

        public void Clear()
        {
            _guids.Clear();
        }
    }
}
