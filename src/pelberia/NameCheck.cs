using UnityEngine;

namespace pelberia
{
    public static class NameCheck
    {
        public static string IsThisTaken(string name)
        {
            foreach (DummyWitch lot in GameObject.FindWithTag("Dummies").GetComponentsInChildren<DummyWitch>())
            {
                if(!lot.PV.IsMine && lot.PV.Owner.NickName == name)
                {
                    name += "1";
                    return IsThisTaken(name);
                }
            }
            return name;
        }
    }
}
