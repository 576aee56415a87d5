/*
 * JSON helpers built on Newtonsoft.Json: serialize an object to indented text, deserialize text
 * into a new T while tolerating bad or unknown members, and write text to a .json file that is
 * then opened. Failures are absorbed: writing shows a message box and returns an empty string, and
 * reading falls back to a default T.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Belmevex.Suite.RVT.Services;
using System.Windows;
using Serilog.Events;
using System.Security.Cryptography;
using System.Runtime.InteropServices.ComTypes;
using Newtonsoft.Json.Serialization;

namespace Belmevex.Suite.RVT.Utils
{
    public class SerializationUtils
    {
        public static string WriteObjToString(Object obj)
        {
            try
            {
                // TypeNameHandling.All writes a $type entry for every object, so runtime types are
                // recorded in the output.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.Indented
                };
                return JsonConvert.SerializeObject(obj, settings);
            }
            catch (System.Exception)
            {
                System.Windows.MessageBox.Show("The configs json data could not be created!");
                return string.Empty;
            }
        }

        public static T ReadStringToObj<T>(string jsonString) where T : new()
        {
            List<string> errors = new List<string>();

            T configuration = new T();

            try
            {
                configuration = JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    Error = ((sender, args) =>
                    {
                        // Each member error is recorded and marked handled, so deserialization
                        // continues and the affected member keeps its default.
                        errors.Add(args.ErrorContext.Error.Message);
                        args.ErrorContext.Handled = true; // Don't throw an exception
                    })
                });

                return configuration;
            }
            catch (Exception)
            {
                // Returns the new T() created above when deserialization throws, e.g. on null
                // input.
                return configuration;
            }
        }

        public static void WriteToJsonFile(string serializedObject, string path)
        {
            // The file is always written with a .json extension, e.g. "out.txt" becomes
            // "out.json", and an existing file is replaced.
            var filepath = Path.ChangeExtension(path, ".json");
            if (File.Exists(filepath))
                File.Delete(filepath);

            if (!File.Exists(filepath))
            {
                using (StreamWriter sw = new StreamWriter(filepath))
                {
                    sw.Write(serializedObject);
                    sw.Close();
                }
            }
            // Opens the file with the shell's default program for .json.
            Process.Start(filepath);
        }
    }
}
