/*
 * Bridges remote message records and the PLC's bit memory. On construction it loads all messages
 * and sorts those whose Client names a configured address into PC-to-PLC and PLC-to-PC lists. It
 * then opens the PLC and prepares the PC_PLC query filter. ReadPCMessages fetches pending PC_PLC
 * rows, writes the matching bits and deletes the rows. ReadPLCFlags reads each PLC-to-PC bit and
 * posts a message only when the bit changed. The two run on separate timer threads, so every PLC
 * read and write locks the Plc instance.
 */
using JALREVAN.PlcParser.Models;
using JALREVAN.Rest.Models;
using JALREVAN.Rest.Services;
using S7.Net;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JALREVAN.PlcParser.Services
{
    public class PlcInOutService
    {
        /// <summary>
        /// Entries are the same objects held in CONFIG.AvailableAddresses, so Value updates made
        /// here also change the config table.
        /// </summary>
        private List<PLCAddress> PC_PLC_VARIABLES;
        private List<PLCAddress> PLC_PC_VARIABLES;
        private List<Mensaje> MESSAGES_LIST;
        private Plc CURRENT_PLC;
        private List<Filters> COM_FILTERS;

        public Config CONFIG;

        private bool DEBUG = true;
        public bool IS_SETED = false;

        /// <summary>
        /// CONFIG must exist first, because SetUsedVariables and ConfigPLC both read it.
        /// </summary>
        public PlcInOutService()
        {
            CONFIG = new Config();
            SetUsedVariables();
            IS_SETED = ConfigPLC();
            ConfigFilter();
        }

        private void ConfigFilter()
        {
            COM_FILTERS = new List<Filters>();
            Filters filter = new Filters()
            {
                FilterField = "FK_Sentido",
                FilterOperator = "=",
                FilterValue = "PC_PLC"
            };

            COM_FILTERS.Add(filter);
        }

        private bool ConfigPLC()
        {
            bool isPlcOpen = false;
            CURRENT_PLC = new Plc(CpuType.Logo0BA8, CONFIG.IP, CONFIG.RACK, CONFIG.SLOT);
            // On failure, a Falla record marking the machine offline is stored and false is
            // returned.
            try
            {
                CURRENT_PLC.Open();
                isPlcOpen = true;
            }
            catch (Exception)
            {
                JALREVAN.Rest.Models.Config configModel = new ConfigService().GetConfig();
                Falla falla = new Falla()
                {
                    Active = 1,
                    created_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                    updated_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                    description = "PLC offline",
                    maquina_id = configModel.ID
                };
                FallaService service = new FallaService();
                service.SetFalla(falla);
                isPlcOpen = false;
            }
            return isPlcOpen;
        }

        private void SetUsedVariables()
        {
            PC_PLC_VARIABLES = new List<PLCAddress>();
            PLC_PC_VARIABLES = new List<PLCAddress>();

            MensajeService service = new MensajeService();
            MESSAGES_LIST = service.GetMensajes();

            foreach (var item in MESSAGES_LIST)
            {
                // GetVariable returns a blank PLCAddress when no configured name equals Client, so
                // a null Adress marks a message with no known bit. Messages with any other
                // FK_Sentido value are also dropped.
                if (GetVariable(item).Adress == null)
                    continue;

                switch (item.FK_Sentido)
                {
                    case "PC_PLC":
                        PC_PLC_VARIABLES.Add(GetVariable(item));
                        break;

                    case "PLC_PC":
                        PLC_PC_VARIABLES.Add(GetVariable(item));
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Searches the configured addresses in order and returns the first name match by
        /// reference. If nothing matches, it returns a new instance with null Name and Adress.
        /// </summary>
        private PLCAddress GetVariable(Mensaje VariableMessage)
        {
            PLCAddress variable = new PLCAddress();
            foreach (var variableAdress in CONFIG.AvailableAddresses)
            {
                if (variableAdress.Name == VariableMessage.Client)
                {
                    variable = variableAdress;
                    break;
                }
            }
            return variable;
        }

        private async Task Send_PLC_PC_Message(PLCAddress AddresValue)
        {
            List<Mensaje> newMessage = new List<Mensaje>();

            await Task.Delay(1);

            // Only the first message whose Client matches is sent, as a one-item list.
            foreach (Mensaje item in MESSAGES_LIST)
            {
                if (item.Client == AddresValue.Name)
                {
                    item.InformacionAdicional = AddresValue.Value ? "1" : "0";
                    // This changes the shared MESSAGES_LIST entry, so its InformacionAdicional and
                    // FK_Sentido keep the last sent values.
                    item.FK_Sentido = "IN";
                    newMessage.Add(item);
                    ComunicacionService service = new ComunicacionService();
                    service.SetMensajes(newMessage);
                    if (DEBUG)
                        Console.WriteLine("Hora: " + DateTime.Now.ToString("HH:mm:ss.fff") + " PLC: " + item.Server + " Valor: " + item.InformacionAdicional);
                    break;
                }
            }
        }

        private async Task Send_PC_PLC_Message(Mensaje Message)
        {
            await Task.Delay(1);

            foreach (var item in PC_PLC_VARIABLES)
            {
                if (item.Name == Message.Client)
                {
                    // Any text other than "1", including null, writes false.
                    item.Value = Message.InformacionAdicional == "1";

                    // The lock serializes this write with ReadPlcValue, which runs on the other
                    // timer's thread.
                    lock (CURRENT_PLC)
                    {
                        CURRENT_PLC.Write(item.Adress, item.Value);
                    }

                    if (DEBUG)
                    {
                        Console.WriteLine("Hora: " + DateTime.Now.ToString("mm:ss:fff") + " Computador: " + Message.Server + " Valor:" + Message.InformacionAdicional + " ");
                        Console.WriteLine("");
                    }
                    break;
                }
            }
        }

        public void ReadPLCFlags()
        {
            foreach (var variable in PLC_PC_VARIABLES)
            {
                bool value = ReadPlcValue(variable.Adress);

                // This is edge detection. Value starts false, so a bit already true at the first
                // poll is reported once, while a false bit is not reported until it changes.
                if (variable.Value != value)
                {
                    // A fresh PLCAddress carries only Name and Value, since sending needs no
                    // address. The stored Value is updated only after the send returns, so a send
                    // that throws is retried on the next poll.
                    Send_PLC_PC_Message(new PLCAddress() { Name = variable.Name, Value = value }).Wait();
                    variable.Value = value;
                }
            }
        }

        public void ReadPCMessages()
        {
            ComunicacionService service = new ComunicacionService();
            List<Comunicacion> messageList = service.GetComunicacionMensajes(COM_FILTERS);

            if (messageList.Count > 0)
            {
                foreach (var item in messageList)
                {
                    foreach (var innerItem in MESSAGES_LIST)
                    {
                        // Rows are joined to messages by FK_Mensaje equal to ID, then to a
                        // PC-to-PLC variable by Client name.
                        if (item.FK_Mensaje == innerItem.ID)
                        {
                            foreach (var variable in PC_PLC_VARIABLES)
                            {
                                if (variable.Name == innerItem.Client)
                                {
                                    // A copy is sent so the shared message entry stays unchanged.
                                    Mensaje toSendMessage = new Mensaje() { ID = innerItem.ID, Client = innerItem.Client, Server = innerItem.Server, FK_Sentido = innerItem.FK_Sentido };
                                    toSendMessage.InformacionAdicional = item.InformacionAdicional;
                                    Send_PC_PLC_Message(toSendMessage).Wait();
                                }
                            }
                        }
                    }
                }

                // All fetched rows are deleted, including those that matched no message or
                // variable.
                service.DeleteComunicacionMensajes(messageList);
            }
        }

        private bool ReadPlcValue(string Address)
        {
            lock (CURRENT_PLC)
            {
                return (bool)CURRENT_PLC.Read(Address);
            }
        }

        /// <summary>
        /// Reads one bit on demand by resolving the message's Client to a configured address.
        /// </summary>
        public bool ReadSpecificFlag(Mensaje VariableMessage)
        {
            var variable = GetVariable(VariableMessage);
            return ReadPlcValue(variable.Adress);
        }
    }
}
