/*
 * Builds the PLC connection settings and a fixed table of 64 named bit addresses that the services
 * match message clients against. The IP comes from the PlcIP app setting, with a literal fallback.
 * Rack, slot and the two timer intervals in milliseconds are hard-coded.
 */
using JALREVAN.PlcParser.Models;
using System.Collections.Generic;
using System.Configuration;

namespace JALREVAN.PlcParser
{
    public class Config
    {
        public string IP = ConfigurationManager.AppSettings["PlcIP"] ?? "192.168.0.3";
        public short RACK = 0;
        public short SLOT = 2;
        public int PC_TO_PLC_LOOP_TIME = 200;
        public int PLC_TO_PC_LOOP_TIME = 100;

        private int TOTAL_ADDRESSES_COUNTER = 64;
        private int LOGO_START_ADDRESS = 1104;
        private int SUB_ADDRESSES = 8;
        private string MEMORY_PREFIX = "DB1.DBX";
        private string VARIABLE_NAME_PREFIX = "M";

        public List<PLCAddress> AvailableAddresses;

        public Config()
        {
            SetAvailablesAddresses();
        }

        /// <summary>
        /// Each outer pass emits the eight bits of one byte, so i runs from 1 to 64 across bytes
        /// 1104 to 1111. For example, M1 is DB1.DBX1104.0, M9 is DB1.DBX1105.0 and M64 is
        /// DB1.DBX1111.7.
        /// </summary>
        private void SetAvailablesAddresses()
        {
            AvailableAddresses = new List<PLCAddress>();
            int memoryControl = LOGO_START_ADDRESS;
            int i = 1;
            while (i < TOTAL_ADDRESSES_COUNTER)
            {
                for (int j = 0; j < SUB_ADDRESSES; j++)
                {
                    PLCAddress variable = new PLCAddress()
                    {
                        Name = $"{VARIABLE_NAME_PREFIX}{i}",
                        Adress = $"{MEMORY_PREFIX}{memoryControl}.{j}"
                    };
                    AvailableAddresses.Add(variable);
                    i++;
                }
                memoryControl++;
            }
        }
    }
}
