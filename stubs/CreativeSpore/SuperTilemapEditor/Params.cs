// Stand-in for CreativeSpore's SuperTilemapEditor: ParameterContainer and the Parameters component (named int values).
// Not the product's code; written from the game's callers, only what they use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    [Serializable]
    public class Parameter
    {
        public string name;
        public int value;
    }

    [Serializable]
    public class ParameterContainer
    {
        public List<Parameter> parameters = new List<Parameter>();

        Parameter Find(string name)
        {
            return parameters.Find(p => p.name == name);
        }

        public int GetIntParam(string name, int defaultValue = 0)
        {
            var param = Find(name);
            return param != null ? param.value : defaultValue;
        }

        // Adds the param, or overwrites the value of an existing one.
        public void SetParam(string name, int value)
        {
            var param = Find(name);
            if (param != null) param.value = value;
            else parameters.Add(new Parameter { name = name, value = value });
        }

        // Adds a param with this value, replacing one of the same name.
        public void AddParam(string name, int value)
        {
            SetParam(name, value);
        }

        // createIfNotExists: a missing param is created (from 0) and gets the value; when false a missing param is left alone.
        // Pickups call this without the flag and must count their first item, so it defaults to true.
        public void AddValueToIntParam(string name, int value, bool createIfNotExists = true)
        {
            var param = Find(name);
            if (param != null) param.value += value;
            else if (createIfNotExists) parameters.Add(new Parameter { name = name, value = value });
        }
    }

    public class Parameters : MonoBehaviour
    {
        public ParameterContainer ParamsContainer = new ParameterContainer();
    }
}
