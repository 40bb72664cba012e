/*
 * Keeps per-level best times and medals plus three progress counters, and reads and writes them as
 * one binary save file in the game's storage container. A negative time or medal means the level
 * has not been completed, and the totals rely on that.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Cars
{
    public class BestTimeInfo
    {
        public String FILE_NAME = "bestTimes08.sav";

        public float[] Times = new float[Defines.NUM_LEVELS];
        public int[] Medals = new int[Defines.NUM_LEVELS];

        public int NextCar;
        public int NextWheel;
        public int HintsCompleted;

        public BestTimeInfo()
        {
            NextCar = 0;
            NextWheel = 0;
            HintsCompleted = 0;
            for (int i = 0; i < Defines.NUM_LEVELS; i++)
            {
                Times[i] = -1.0f;
                Medals[i] = -1;
            }
        }

        public void Load()
        {
            //load in best times, if they exist
            if (!PlayerIndexExtensions.CanSaveOrLoadGame())
            {
                return;
            }
            StorageContainer container = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);

            // A missing file leaves the constructor defaults in place, as does the early return
            // when saving or loading is not possible.
            if (container.FileExists(FILE_NAME))
            {
                using (Stream stream = container.OpenFile(FILE_NAME, FileMode.Open, FileAccess.Read))
                {
                    // Layout: three Int32 counters, then a double time and an Int32 medal for each
                    // level, which makes 12 + 12 × NUM_LEVELS bytes. Load and Save must keep this
                    // order, and a file written with a different NUM_LEVELS will not read
                    // correctly.
                    BinaryReader br = new BinaryReader(stream);
                    NextCar = br.ReadInt32();
                    NextWheel = br.ReadInt32();
                    HintsCompleted = br.ReadInt32();

                    for (int i = 0; i < Defines.NUM_LEVELS; i++)
                    {
                        Times[i] = (float)br.ReadDouble();
                        Medals[i] = br.ReadInt32();
                    }

                    br.Close();
                }
            }
            container.Dispose();
        }

        public void Save()
        {
            if (!PlayerIndexExtensions.CanSaveOrLoadGame())
            {
                return;
            }
            StorageContainer container = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);

            // CreateFile replaces any existing save.
            using (Stream stream = container.CreateFile(FILE_NAME))
            {
                BinaryWriter br = new BinaryWriter(stream);
                
                br.Write(NextCar);
                br.Write(NextWheel);
                br.Write(HintsCompleted);

                for (int i = 0; i < Defines.NUM_LEVELS; i++)
                {
                    // Times are widened to double on disk and narrowed back to float on load.
                    br.Write((double)Times[i]);
                    br.Write(Medals[i]);
                }
                br.Close();
            }
            container.Dispose();

        }
        public float GetTotalTime()
        {
            float time = 0.0f;
            for (int i = 0; i < Defines.NUM_LEVELS; i++)
            {
                // Unfinished levels, held as -1, are skipped: times of 30.5, -1 and 42 give a
                // total of 72.5 and two levels completed.
                if (Times[i] >= 0.0f)
                {
                    time += Times[i];
                }
            }
            return time;
        }

        public int GetLevelsCompleted()
        {
            int completed = 0;
            for (int i = 0; i < Defines.NUM_LEVELS; i++)
            {
                if (Times[i] >= 0.0f)
                {
                    completed++;
                }
            }
            return completed;
        }
    }
}
