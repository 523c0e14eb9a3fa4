/*
 * Loads command descriptions from an XML file into a list of mcCommand records, and keeps a
 * history of entered command strings with no duplicates. The file constructor loads the document
 * and passes its root element to GetCommands, which builds one record per command child. The
 * parameterless constructor starts with an empty list instead. getCommand looks records up by
 * code, and updateHistory appends to an ObservableCollection, which raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SELNOVIA.Controller.MMC100
{
    [Serializable()]
    [System.Xml.Serialization.XmlRoot(Namespace = "http://www.motion-stages.example")]
    public class mcCommand    // MMC-100 commands
    {
        private string _Cmd;
        private string _Name;
        private string _Description;
        private string _Example;

        public mcCommand()
        {
        }

        public string Description { get { return _Description; } set { _Description = value; } }
        public string Name { get { return _Name; } set { _Name = value; } }
        public string Cmd { get { return _Cmd; } set { _Cmd = value; } }
        public string Example { get { return _Example; } set { _Example = value; } }
        /// <summary>
        /// Joins the code and the name with " - ", so Cmd "A" and Name "B" read "A - B".
        /// </summary>
        public string CmdNName { get { return _Cmd + " - " + _Name; } }
    }

    public class mcInstruction          // Loads MMC-100 in system protocol commands into list for presentation.
    {
        #region Local Variables
        private List<mcCommand> _Commands;
        private ObservableCollection<string> _History;
        #endregion

        #region Relays
        public List<mcCommand> Commands { get => _Commands; set => _Commands = value; }
        public ObservableCollection<string> History { get => _History; set => _History = value; }
        #endregion

        #region Constructors/Destructors
        public mcInstruction()
        {
            _Commands = new List<mcCommand>();
            _History = new ObservableCollection<string>();
        }

        public mcInstruction(string xmlFile)
        {
            // History is created here as well, because this constructor does not chain to the
            // parameterless one.
            _History = new ObservableCollection<string>();
            XDocument myDoc = XDocument.Load(xmlFile);
            // XDocument.Element only matches the root, so the file's root element must be named
            // commands.
            Commands = GetCommands(myDoc.Element("commands"));      //  <commands>
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Each command element needs cmd, name, description and example attributes, and the list
        /// keeps the file's order.
        /// </summary>
        private List<mcCommand> GetCommands(XElement element)   // element must be <commands>
        {
            return element
                                    .Elements("command")
                                    .Select(command =>
                                    new mcCommand
                                    {
                                        Cmd = command.Attribute("cmd").Value,
                                        Name = command.Attribute("name").Value,
                                        Description = command.Attribute("description").Value,
                                        Example = command.Attribute("example").Value
                                    }).ToList();
        }

        /// <summary>
        /// The match is exact and case-sensitive: if History holds "1VER?", adding "1VER?" again
        /// changes nothing, but "1ver?" is appended.
        /// </summary>
        public void updateHistory(string cmd)
        {
            bool exist = false;
            foreach (var item in History)
            {
                if (item == cmd) exist = true;
            }
            if (exist == false) History.Add(cmd);
        }

        /// <summary>
        /// The loop does not stop at a match, so with duplicate codes the last one wins, and the
        /// result is null when no code matches.
        /// </summary>
        public mcCommand getCommand(string cmd)
        {
            mcCommand tmp = null;
            foreach (mcCommand item in Commands)
            {
                if (item.Cmd == cmd) tmp = item;
            }
            return tmp;
        }
        #endregion
    }
}
