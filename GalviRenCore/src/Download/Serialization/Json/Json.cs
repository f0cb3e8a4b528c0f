using GalviRen.Core.Download.Data;
using GalviRen.Utility.Scene;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using System;

namespace GalviRen.Core.Download.Serialization.Json
{
    /// <summary>
    /// Provides methods that are useful for parsing and serializing data in
    /// Json format.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// Parses the view state from the data and returns it.
        /// </summary>
        /// <param name="data">
        /// The data to parse.
        /// </param>
        /// <returns>
        /// The object that was parsed from the data.
        /// </returns>
        public static StandardSceneSetupData ParseViewState(string data)
        {
            return ParseData<StandardSceneSetupData>(data);
        }

        /// <summary>
        /// Parses the scene file from the specified data and returns it.
        /// </summary>
        /// <param name="data">
        /// The data to parse.
        /// </param>
        /// <returns>
        /// The object that was parsed from the data.
        /// </returns>
        public static SceneFile ParseSceneFile(string data)
        {
            return ParseData<SceneFile>(data);
        }

        /// <summary>
        /// Parses the component file from the specified data and returns it.
        /// </summary>
        /// <param name="data">
        /// The data to parse.
        /// </param>
        /// <returns>
        /// The object that was parsed from the data.
        /// </returns>
        public static ComponentData ParseComponentData(string data)
        {
            return ParseData<ComponentData>(data);
        }

        /// <summary>
        /// Parses a list of floating point values from the data and returns
        /// them as an array segment of the underlying float array.
        /// </summary>
        /// <param name="data">
        /// The data to parse.
        /// </param>
        /// <returns>
        /// The parsed floats within a segment of a float array.
        /// </returns>
        public static ArraySegment<float> ParseFloatBuffer(string data)
        {
            // The segment covers the whole parsed array, so its offset is 0 and its count equals
            // the array length.
            var parsed = ParseFloats(data);
            return new ArraySegment<float>(parsed);
        }

        /// <summary>
        /// Parses a list of floating point values from the data and returns
        /// them as an array.
        /// </summary>
        /// <param name="data">
        /// The data to parse.
        /// </param>
        /// <returns>
        /// The parsed float array.
        /// </returns>
        public static float[] ParseFloats(string data)
        {
            return ParseData<float[]>(data);
        }

        /// <summary>
        /// Parses the given data into a clr object using the json reader.
        /// </summary>
        /// <typeparam name="TResult">
        /// The return type.
        /// </typeparam>
        /// <param name="data">
        /// The data to convert.
        /// </param>
        /// <returns>
        /// The converted result.
        /// </returns>
        internal static TResult ParseData<TResult>(string data)
        {
            // Newtonsoft returns null for a null result, such as the JSON text null, and throws on
            // malformed JSON.
            return JsonConvert.DeserializeObject<TResult>(data);
        }

        /// <summary>
        /// Converts the specified data into json format, if it supports json
        /// conversion.
        /// </summary>
        /// <param name="data">
        /// The data to convert.
        /// </param>
        /// <returns>
        /// The string that was returned.
        /// </returns>
        public static string ToString(object data)
        {
            // Serializes with the default Newtonsoft settings.
            return JsonConvert.SerializeObject(data);
        }
    }
}
