// Stand-in for the ZLogger logging library: a logger named after a class, writing through the
// engine's Debug log.
using System;
using UnityEngine;

namespace ZLogger
{
    public class Logger
    {
        private readonly string _name;

        public Logger(Type type)
        {
            _name = type.Name;
        }

        public void Trace(string message)
        {
            Debug.Log("[" + _name + "] " + message);
        }

        public void Error(string message)
        {
            Debug.LogError("[" + _name + "] " + message);
        }

        // A message of a group of the class's messages.
        public void Error(string group, string message)
        {
            Debug.LogError("[" + _name + "/" + group + "] " + message);
        }
    }
}
