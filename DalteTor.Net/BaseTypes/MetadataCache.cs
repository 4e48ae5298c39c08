/*
 * Keeps the newest metadata record of the generator's client, as the engine's bytes plus an index
 * {element id -> element number} built with the native decoder. OnCallback runs on the engine's
 * callback thread (push) or the polling thread: it reads every unread record into the entry that
 * is not the latest, then publishes that entry as Latest. It never throws; a failed read or decode
 * is reported as no update.
 */
using System;
using System.Collections.Generic;
using DalteTor.Net.Interop.Manager;
using DalteTor.Net.Interop.Metadata;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.BaseTypes
{
    internal interface IMetadataCache
    {
        KeyValuePair<FrameKey, Tuple<byte[], Dictionary<tagDALTETOR_MD_GESTURE_e, int>>> Latest { get; }
    }

    internal class MetadataCache : IMetadataCache
    {
        /// <summary>
        /// Largest record the engine writes; GetMetadata takes no buffer length, so the native side
        /// holds the same limit.
        /// </summary>
        internal const int MAX_METADATA_SIZE = 4096;

        private readonly IGenerator _generator;
        private readonly KeyValuePair<FrameKey, Tuple<byte[], Dictionary<tagDALTETOR_MD_GESTURE_e, int>>>[] _entries;
        private volatile int _latest;

        public MetadataCache(IGenerator generator, int poolDepth)
        {
            _generator = generator;
            _entries = new KeyValuePair<FrameKey, Tuple<byte[], Dictionary<tagDALTETOR_MD_GESTURE_e, int>>>[poolDepth];
            for (int i = 0; i < poolDepth; i++)
            {
                _entries[i] = new KeyValuePair<FrameKey, Tuple<byte[], Dictionary<tagDALTETOR_MD_GESTURE_e, int>>>(
                    FrameKey.Invalid, Tuple.Create(new byte[MAX_METADATA_SIZE], new Dictionary<tagDALTETOR_MD_GESTURE_e, int>()));
            }
        }

        public KeyValuePair<FrameKey, Tuple<byte[], Dictionary<tagDALTETOR_MD_GESTURE_e, int>>> Latest
        {
            get { return _entries[_latest]; }
        }

        /// <summary>
        /// Returns true when a new record was published.
        /// </summary>
        public bool OnCallback()
        {
            try
            {
                int next = (_latest + 1) % _entries.Length;
                Tuple<byte[], Dictionary<tagDALTETOR_MD_GESTURE_e, int>> entry = _entries[next].Value;
                FrameKey key = FrameKey.Invalid;
                bool decoded = false;
                int remaining = 1;
                while (remaining > 0)
                {
                    remaining = 0;
                    if (Client.GetMetadata(_generator.ClientID, entry.Item1, ref remaining) != DALTETOR_ERROR_e.DALTETOR_ERROR_OK)
                    {
                        break;
                    }
                    decoded = Decode(entry.Item1, entry.Item2, ref key);
                }
                if (!decoded)
                {
                    return false;
                }
                _entries[next] = new KeyValuePair<FrameKey, Tuple<byte[], Dictionary<tagDALTETOR_MD_GESTURE_e, int>>>(key, entry);
                _latest = next;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool Decode(byte[] metadata, Dictionary<tagDALTETOR_MD_GESTURE_e, int> elements, ref FrameKey key)
        {
            int version = 0;
            int elementsNum = 0;
            uint serialNum = 0;
            elements.Clear();
            if (Decoder.GetMetadataHeader(metadata, ref version, ref elementsNum) != DALTETOR_ERROR_e.DALTETOR_ERROR_OK
                || Decoder.GetMetadataSerialNum(metadata, ref serialNum) != DALTETOR_ERROR_e.DALTETOR_ERROR_OK)
            {
                return false;
            }
            for (int index = 0; index < elementsNum; index++)
            {
                int elementId = 0;
                int elementDataSize = 0;
                if (Decoder.GetElementHeader(metadata, index, ref elementId, ref elementDataSize) != DALTETOR_ERROR_e.DALTETOR_ERROR_OK)
                {
                    return false;
                }
                elements[(tagDALTETOR_MD_GESTURE_e)elementId] = index;
            }
            key = new FrameKey { FrameNumberKey = serialNum };
            return true;
        }
    }
}
