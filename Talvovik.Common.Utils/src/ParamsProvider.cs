/*
 * Keeps parameters in a dictionary whose key each subclass derives from the value itself through
 * GetKeyFromParam. Setting Params, copying from another provider and registering on another
 * provider all store values under that derived key, so a later value with the same key replaces an
 * earlier one.
 */
using System.Collections.Generic;
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
    public abstract class ParamsProvider<TKey, TValue> : IParamsProvider<TKey, TValue>
    {
        protected abstract TKey GetKeyFromParam(TValue param);
        /// <summary>
        /// Writes this provider's values into the target's dictionary, deriving each key again with
        /// this provider's GetKeyFromParam instead of reusing the stored key; target entries under
        /// other keys are kept.
        /// </summary>
        public void RegisterParamsOnParamsProvider(IParamsProvider<TKey, TValue> paramsProvider)
        {
            foreach (KeyValuePair<TKey, TValue> kvp in ParamsDictionary)
            {
                paramsProvider.ParamsDictionary[GetKeyFromParam(kvp.Value)] = kvp.Value;
            }
        }

        public Dictionary<TKey, TValue> ParamsDictionary { get; private set; }

        public TValue[] Params
        {
            get
            {
                List<TValue> val = new List<TValue>();
                foreach (KeyValuePair<TKey, TValue> kvp in ParamsDictionary)
                {
                    val.Add(kvp.Value);
                }


                return val.ToArray();
            }

            // Setting merges into the dictionary rather than replacing it. With values stored
            // under keys a and b, setting values whose keys are b and c leaves a, b and c, with b
            // overwritten.
            set
            {
                for (int i = 0; i < value.Length; i++)
                {
                    TValue param = value[i];

                    ParamsDictionary[GetKeyFromParam(param)] = param;
                }
            }
        }

        public ParamsProvider()
        {
            this.ParamsDictionary = new Dictionary<TKey, TValue>();

        }

        /// <summary>
        /// GetKeyFromParam is virtual and called from this base constructor, so the subclass
        /// override runs before the subclass constructor body has run.
        /// </summary>
        protected ParamsProvider(ParamsProvider<TKey,TValue> source)
        {
            this.ParamsDictionary = new Dictionary<TKey, TValue>();
            TValue[] paramsArr = source.Params;
            for (int i = 0; i < paramsArr.Length; i++)
            {
                ParamsDictionary[GetKeyFromParam(paramsArr[i])] = paramsArr[i];
            }
        }

    }
}
