using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    public class CastableSkills : MonoBehaviour
    {
        public List<CastableSkillData> CasteableSkills = new List<CastableSkillData>();

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            foreach (CastableSkillData itData in CasteableSkills)
            {
                // Advances every skill's state, such as cooldowns, by the frame time.
                itData.Update(Time.deltaTime);
            }
        }
    }
}
