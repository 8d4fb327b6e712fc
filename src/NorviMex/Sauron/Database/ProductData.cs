/*
 * Plain struct holding an integer id and three string fields: name, buildUpload and file.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NorviMex.Sauron.Database
{
    public struct ProductData {
        public int      id;
        public string   name;
        public string   buildUpload;
        public string   file;
    }
}
