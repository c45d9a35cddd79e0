/*
 * Holds one link between setup pages: the source and destination SetupItem ids, the view
 * operations for a compatible and an incompatible firmware check, and the value compared against
 * the destination node. Serialize_Save writes the five fields into a shared SerializationInfo. The
 * static Serialize_Load builds a new link from that SerializationInfo. Both use names suffixed
 * with iID, so many links can live in one SerializationInfo when each gets its own iID and the
 * load uses the same iID as the save. Neither method reads strFileVersion or ctxt.
 */
using System;
using System.Runtime.Serialization;

namespace TelveBex.Models
{
    /// <summary>
    /// Mantiene le informazioni dei collegamenti tra vari voci del menu
    /// IdDst = SetupItem.Id della pagina destinataria
    /// IdSrc = SetupItem.Id dalla pagina attualmente visualizzata
    /// </summary>
    [Serializable()]
    public class SetupItemLink
    {
        /// <summary>
        /// SetupItem.Id della pagina sulla quale effettuare operazioni
        /// </summary>
        private UInt64 idDst;

        /// <summary>
        /// SetupItem.Id della pagina attualmente visualizzata
        /// </summary>
        private UInt64 idSrc;

        /// <summary>
        /// Operazione da eseguire sulla pagina attualmente visualizzata se il controllo di compatibilità trova il firmware dell'hardware compatibile
        /// </summary>
        private MainWindow.ViewOperation viewFoundOp;

        /// <summary>
        /// Operazione da eseguire sulla pagina attualmente visualizzata se il controllo di compatibilità non trova il firmware dell'hardware compatibile
        /// </summary>
        private MainWindow.ViewOperation viewFailOp;

        /// <summary>
        /// Rappresenta il valore che deve assumere (o meno) la proprietà Value del GraphNode identificato dall'IdDst per nascondere o mostrare la pagina idDst (in base al valore di viewFoundOp)
        /// </summary>
        private int valueToCheck;

        /// <summary>
        /// Ottiene e imposta il SetupItem.Id della pagina sulla quale effettuare operazioni
        /// </summary>
        public UInt64 IdDst { get => idDst; set => idDst = value; }

        /// <summary>
        /// Ottiene e imposta il SetupItem.Id della pagina attualmente visualizzata
        /// </summary>
        public UInt64 IdSrc { get => idSrc; set => idSrc = value; }

        /// <summary>
        /// Ottiene e imposta l'operazione da eseguire sulla pagina attualmente visualizzata se il controllo di compatibilità trova il firmware dell'hardware compatibile
        /// </summary>
        public MainWindow.ViewOperation ViewFoundOp { get => viewFoundOp; set => viewFoundOp = value; }

        /// <summary>
        /// Ottiene e imposta l'operazione da eseguire sulla pagina attualmente visualizzata se il controllo di compatibilità non trova il firmware dell'hardware compatibile
        /// </summary>
        public MainWindow.ViewOperation ViewFailOp { get => viewFailOp; set => viewFailOp = value; }

        /// <summary>
        /// Ottiene e imposta il valore che deve assumere  (o meno) la proprietà Value del GraphNode identificato dall'IdDst per nascondere o mostrare la pagina idDst (in base al valore di viewFoundOp)
        /// </summary>
        public int ValueToCheck { get => valueToCheck; set => valueToCheck = value; }

        /// <summary>
        /// Inizializza la classe
        /// </summary>
        public SetupItemLink()
        {
            // Defaults are both ids 0, both operations SHOW and ValueToCheck 0, so a link built
            // here and never loaded gives the same operation whether the compatibility check
            // succeeds or fails.
            IdDst = 0;
            IdSrc = 0;
            ViewFoundOp = MainWindow.ViewOperation.SHOW;
            ViewFailOp = MainWindow.ViewOperation.SHOW;
            ValueToCheck = 0;
        }


        /// <summary>
        /// Serializza l'oggetto
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="ctxt">StreamingContext</param>
        /// <param name="strFileVersion">Versione del file</param>
        /// <param name="iID">Id della voce di menu</param>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, String strFileVersion, int iID)
        {

            /* attualmente tutte le versioni del file sono ignorate */

            /* memorizza IdDst */
            info.AddValue("IdDst_" + iID, IdDst, typeof(UInt64));

            /* memorizza IdSrc */
            info.AddValue("IdSrc_" + iID, IdSrc, typeof(UInt64));

            /* memorizza ViewFoundOp */
            info.AddValue("ViewFoundOp_" + iID, ViewFoundOp, typeof(MainWindow.ViewOperation));

            /* memorizza ViewFailOp */
            info.AddValue("ViewFailOp_" + iID, ViewFailOp, typeof(MainWindow.ViewOperation));

            /* memorizza ValueToCheck */
            info.AddValue(string.Format("ValueToCheck_{0}", iID), ValueToCheck);
        }


        /// <summary>
        /// Deserializza l'oggetto
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="ctxt">StreamingContext</param>
        /// <param name="strFileVersion">Versione del file</param>
        /// <param name="iID">Id della voce di menu</param>
        public static SetupItemLink Serialize_Load(SerializationInfo info, StreamingContext ctxt, String strFileVersion, int iID)
        {
            // The names read here mirror Serialize_Save exactly: for example iID 3 reads IdDst_3,
            // IdSrc_3, ViewFoundOp_3, ViewFailOp_3 and ValueToCheck_3, and the string.Format and
            // concatenation forms produce the same text.
            SetupItemLink s;

            // The link starts from the constructor defaults and each field is then overwritten.
            // GetValue throws a SerializationException when a name is absent, so a link whose keys
            // were never saved under this iID is not returned half-filled. On the saving side,
            // AddValue throws when a name is already present, so saving two links with the same
            // iID into one SerializationInfo fails there. ValueToCheck is read as int, matching
            // the int overload of AddValue used when saving.
            s = new SetupItemLink();

            /* legge IdDst */
            s.IdDst = (UInt64)info.GetValue("IdDst_" + iID, typeof(UInt64));

            /* legge IdSrc */
            s.IdSrc = (UInt64)info.GetValue("IdSrc_" + iID, typeof(UInt64));

            /* legge ViewFoundOp */
            s.ViewFoundOp = (MainWindow.ViewOperation)info.GetValue("ViewFoundOp_" + iID, typeof(MainWindow.ViewOperation));

            /* legge ViewFailOp */
            s.ViewFailOp = (MainWindow.ViewOperation)info.GetValue("ViewFailOp_" + iID, typeof(MainWindow.ViewOperation));

            /* legge ValueToCheck */
            s.ValueToCheck = (int)info.GetValue(string.Format("ValueToCheck_{0}", iID), typeof(int));

            /* ritorna */
            return s;
        }

    }
}
