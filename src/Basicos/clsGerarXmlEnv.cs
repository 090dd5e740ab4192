/*
 * Writes the request XML files sent to the service: the NFC-e itself, cancellation events, the
 * status query, number voiding and the note query. Each Gerar method opens a file under
 * clsObjetos.FolderXml through CriarArquivo, which also records FileName, and writes a root
 * element in the NFe namespace. Children are filled through Grupo and Campos, which read fields or
 * properties by name via reflection from space-separated spec strings. Elements appear in the
 * order the names appear in each spec, so reordering a spec reorders the XML. For the note,
 * GerarXmlNFe also computes the access key and check digit and stores them back into the NFe
 * object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using ZalreRo.ClassesNFe;
using ZalreRo.Objetos;

namespace ZalreRo.Basicos
{
    /// <summary>
    /// Gera os XMLs de envio. Os campos de cada grupo são dados pelos nomes das tags do leiaute
    /// (iguais aos nomes dos campos das classes): "tag=campo" quando o nome difere, ":formato" para
    /// números, "?" para opcional (não escrito quando vazio ou zero).
    /// </summary>
    internal class clsGerarXmlEnv
    {
        /// <summary>
        /// Every CriarArquivo call overwrites this, so callers must read it right after the Gerar
        /// call whose file they need.
        /// </summary>
        public string FileName { get; private set; }

        #region NFe

        public void GerarXmlNFe(NFe NFe, int intSequencia)
        {
            try
            {
                // The 43-digit key body is built as cUF(2) + year(2) + month(2) + CNPJ/CPF padded
                // to 14 + mod(2) + serie(3) + nNF(9) + tpEmis(1) + cNF(8). CNPJ and CPF are
                // concatenated, so whichever one is set is used.
                string strChave = NFe.ide.cUF.ToString("00") + NFe.ide.dhEmi.Substring(2, 2) + NFe.ide.dhEmi.Substring(5, 2)
                    + clsFuncoes.LimpaNumeros(NFe.emit.CNPJ + NFe.emit.CPF).PadLeft(14, '0') + ((int)NFe.ide.mod).ToString("00")
                    + NFe.ide.serie.ToString("000") + NFe.ide.nNF.ToString("000000000") + ((int)NFe.ide.tpEmis).ToString()
                    + NFe.ide.cNF.ToString("00000000");
                NFe.ide.cDV = DigitoVerificador(strChave);
                // The Id is "NFe" followed by the 44 digits. clsQRCode later reads this attribute
                // back to build the chNFe parameter.
                NFe.infNFe.ID = "NFe" + strChave + NFe.ide.cDV;

                // The file name is the 44-digit key plus "-nfce.xml", inside an NFe subfolder.
                // Disposing the writer flushes and closes the file before anything reloads it.
                using (XmlWriter w = CriarArquivo(Path.Combine(clsObjetos.FolderXml, "NFe", strChave + NFe.ide.cDV + "-nfce.xml")))
                {
                    w.WriteStartElement("NFe", clsConstants.consNameSpaceNFe);
                    w.WriteStartElement("infNFe");
                    // The version is formatted with the invariant culture, so 3.1 is always
                    // written "3.10", even on machines that use a decimal comma.
                    w.WriteAttributeString("versao", NFe.infNFe.Versao.ToString("0.00", CultureInfo.InvariantCulture));
                    w.WriteAttributeString("Id", NFe.infNFe.ID);

                    Grupo(w, "ide", NFe.ide, "cUF cNF:00000000 natOp indPag mod serie nNF dhEmi dhSaiEnt? tpNF idDest cMunFG tpImp tpEmis cDV tpAmb finNFe indFinal indPres procEmi verProc dhCont? xJust?");

                    w.WriteStartElement("emit");
                    // emit is written in three pieces so that enderEmit sits between xFant and IE,
                    // as the element order requires.
                    Campos(w, NFe.emit, "CNPJ? CPF? xNome xFant?");
                    Grupo(w, "enderEmit", NFe.emit.enderEmit, "xLgr nro xCpl? xBairro cMun xMun UF CEP? cPais? xPais? fone?");
                    Campos(w, NFe.emit, "IE IEST? IM? CNAE? CRT");
                    w.WriteEndElement();

                    // C# concatenation treats null as empty. dest is therefore written only when
                    // at least one of CNPJ, CPF or idEstrangeiro has text.
                    if (NFe.dest.CNPJ + NFe.dest.CPF + NFe.dest.idEstrangeiro != "")
                    {
                        w.WriteStartElement("dest");
                        Campos(w, NFe.dest, "CNPJ? CPF? idEstrangeiro? xNome?");
                        // The recipient address is written only when xLgr is non-empty. The other
                        // identification fields are still written.
                        if (NFe.dest.enderDest.xLgr != "")
                            Grupo(w, "enderDest", NFe.dest.enderDest, "xLgr nro xCpl? xBairro cMun xMun UF CEP? cPais? xPais? fone?");
                        Campos(w, NFe.dest, "indIEDest IE? ISUF? IM? email?");
                        w.WriteEndElement();
                    }

                    if (NFe.retirada != null)
                        Grupo(w, "retirada", NFe.retirada, "CNPJ? CPF? xLgr nro xCpl? xBairro cMun xMun UF");
                    if (NFe.entrega != null)
                        Grupo(w, "entrega", NFe.entrega, "CNPJ? CPF? xLgr nro xCpl? xBairro cMun xMun UF");
                    foreach (autXML aut in NFe.autXML)
                        Grupo(w, "autXML", aut, "CNPJ? CPF?");

                    // nItem is 1-based, so the first item in Det gets nItem="1".
                    for (int i = 0; i < NFe.Det.Count; i++)
                        GerarDet(w, NFe.Det[i], i + 1);

                    w.WriteStartElement("total");
                    Grupo(w, "ICMSTot", NFe.Total.ICMSTot, "vBC vICMS vICMSDeson vBCST vST vProd vFrete vSeg vDesc vII vIPI vPIS vCOFINS vOutro vNF vTotTrib?");
                    w.WriteEndElement();

                    GerarTransp(w, NFe.Transp);

                    if (NFe.Cobr != null)
                    {
                        w.WriteStartElement("cobr");
                        if (NFe.Cobr.Fat != null)
                            Grupo(w, "fat", NFe.Cobr.Fat, "nFat? vOrig? vDesc? vLiq?");
                        foreach (Dup dup in NFe.Cobr.Dup)
                            Grupo(w, "dup", dup, "nDup? dVenc? vDup");
                        w.WriteEndElement();
                    }

                    foreach (pag pag in NFe.pag)
                    {
                        w.WriteStartElement("pag");
                        // The ":00" format writes the payment-type enum as a two-digit number; a
                        // value of 1 becomes "01".
                        Campos(w, pag, "tPag:00 vPag");
                        // The card group appears only when CNPJ or cAut has text, or tBand is
                        // non-zero. A plain cash payment with only tPag and vPag writes no card.
                        if (pag.CNPJ + pag.cAut != "" || pag.tBand != 0)
                            Grupo(w, "card", pag, "tpIntegra? CNPJ? tBand:00 cAut?");
                        w.WriteEndElement();
                    }

                    if (NFe.InfAdic != null)
                    {
                        w.WriteStartElement("infAdic");
                        Campos(w, NFe.InfAdic, "infAdFisco? infCpl?");
                        foreach (obsCont obs in NFe.InfAdic.obsCont)
                            Observacao(w, "obsCont", obs.xCampo, obs.xTexto);
                        foreach (obsFisco obs in NFe.InfAdic.obsFisco)
                            Observacao(w, "obsFisco", obs.xCampo, obs.xTexto);
                        foreach (procRef proc in NFe.InfAdic.procRef)
                            Grupo(w, "procRef", proc, "nProc indProc");
                        w.WriteEndElement();
                    }

                    if (NFe.cana != null)
                        GerarCana(w, NFe.cana);

                    // Closes infNFe and then the NFe root.
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void GerarDet(XmlWriter w, Det det, int nItem)
        {
            w.WriteStartElement("det");
            // The caller supplies the 1-based position as the nItem attribute.
            w.WriteAttributeString("nItem", nItem.ToString());

            w.WriteStartElement("prod");
            // prod is written in several Campos calls so that the DI and detExport groups fall
            // between indTot and xPed.
            Campos(w, det.Prod, "cProd cEAN xProd NCM CEST? EXTIPI? CFOP uCom qCom vUnCom vProd cEANTrib uTrib qTrib vUnTrib vFrete? vSeg? vDesc? vOutro? indTot");
            foreach (DI di in det.Prod.DI)
            {
                w.WriteStartElement("DI");
                Campos(w, di, "nDI dDI xLocDesemb UFDesemb dDesemb tpViaTransp vAFRMM? tpIntermedio CNPJ? UFTerceiro? cExportador");
                foreach (Adi adi in di.adi)
                    Grupo(w, "adi", adi, "nAdicao nSeqAdic=nSeqAdi cFabricante vDescDI? nDraw?");
                w.WriteEndElement();
            }
            foreach (detExport exp in det.Prod.detExport)
            {
                w.WriteStartElement("detExport");
                Campos(w, exp, "nDraw?");
                // exportInd is written only when nRE or chNFe has text. The concatenation makes
                // either one sufficient.
                if (!string.IsNullOrEmpty(exp.exportInd.nRE + exp.exportInd.chNFe))
                    Grupo(w, "exportInd", exp.exportInd, "nRE chNFe qExport");
                w.WriteEndElement();
            }
            Campos(w, det.Prod, "xPed? nItemPed? nFCI?");
            foreach (Med med in det.Prod.med)
                Grupo(w, "med", med, "nLote qLote dFab dVal vPMC");
            foreach (Arma arma in det.Prod.arma)
                Grupo(w, "arma", arma, "tpArma nSerie nCano descr");
            w.WriteEndElement();

            w.WriteStartElement("imposto");
            Campos(w, det.Imposto, "vTotTrib?");
            GerarICMS(w, det.Imposto.ICMS);
            if (det.Imposto.IPI.CST != "")
            {
                w.WriteStartElement("IPI");
                Campos(w, det.Imposto.IPI, "cEnq");
                // A CST in {00, 49, 50, 99} gets IPITrib with base, rate and value. Any other
                // non-empty CST, such as "53", gets IPINT with only the CST.
                if (Array.IndexOf(new string[] { "00", "49", "50", "99" }, det.Imposto.IPI.CST) >= 0)
                    Grupo(w, "IPITrib", det.Imposto.IPI, "CST vBC pIPI vIPI");
                else
                    Grupo(w, "IPINT", det.Imposto.IPI, "CST");
                w.WriteEndElement();
            }
            GerarPisCofins(w, "PIS", det.Imposto.PIS, det.Imposto.PIS.CST);
            GerarPisCofins(w, "COFINS", det.Imposto.COFINS, det.Imposto.COFINS.CST);
            w.WriteEndElement();

            // impostoDevol is written only for a non-zero pDevol. Its vIPIDevol is wrapped in an
            // IPI child read from the same object.
            if (det.impostoDevol.pDevol != 0)
            {
                w.WriteStartElement("impostoDevol");
                Campos(w, det.impostoDevol, "pDevol");
                Grupo(w, "IPI", det.impostoDevol, "vIPIDevol");
                w.WriteEndElement();
            }
            Campos(w, det, "infAdProd?");
            w.WriteEndElement();
        }

        private void GerarICMS(XmlWriter w, ICMS icms)
        {
            string strGrupo;
            string strCampos;
            // A non-empty CSOSN takes priority, and CST is then ignored completely.
            if (icms.CSOSN != "")
            {
                switch (icms.CSOSN)
                {
                    case "101": strGrupo = "101"; strCampos = "pCredSN vCredICMSSN"; break;
                    case "201": strGrupo = "201"; strCampos = "modBCST pMVAST? pRedBCST? vBCST pICMSST vICMSST pCredSN vCredICMSSN"; break;
                    case "202":
                    // CSOSN 203 reuses the 202 group and its field list.
                    case "203": strGrupo = "202"; strCampos = "modBCST pMVAST? pRedBCST? vBCST pICMSST vICMSST"; break;
                    case "500": strGrupo = "500"; strCampos = "vBCSTRet? vICMSSTRet?"; break;
                    case "900": strGrupo = "900"; strCampos = "modBC? vBC? pRedBC? pICMS? vICMS? modBCST? pMVAST? pRedBCST? vBCST? pICMSST? vICMSST? pCredSN? vCredICMSSN?"; break;
                    // Any other CSOSN value, including "102", falls here and writes only orig and
                    // CSOSN.
                    default: strGrupo = "102"; strCampos = ""; break;
                }
                w.WriteStartElement("ICMS");
                // Trim removes the trailing space left when strCampos is empty. Without it, Split
                // would yield an empty name that Campos cannot resolve, and it would throw.
                Grupo(w, "ICMSSN" + strGrupo, icms, ("orig CSOSN " + strCampos).Trim());
                w.WriteEndElement();
                return;
            }

            switch (icms.CST)
            {
                case "00": strGrupo = "00"; strCampos = "modBC vBC pICMS vICMS"; break;
                case "10": strGrupo = "10"; strCampos = "modBC vBC pICMS vICMS modBCST pMVAST? pRedBCST? vBCST pICMSST vICMSST"; break;
                case "20": strGrupo = "20"; strCampos = "modBC pRedBC vBC pICMS vICMS vICMSDeson? motDesICMS?"; break;
                case "30": strGrupo = "30"; strCampos = "modBCST pMVAST? pRedBCST? vBCST pICMSST vICMSST vICMSDeson? motDesICMS?"; break;
                case "51": strGrupo = "51"; strCampos = "modBC? pRedBC? vBC? pICMS? vICMS?"; break;
                case "60": strGrupo = "60"; strCampos = "vBCSTRet? vICMSSTRet?"; break;
                case "70":
                // CST 70 and 90 share one field list but keep their own code as the group suffix,
                // giving ICMS70 or ICMS90.
                case "90": strGrupo = icms.CST; strCampos = "modBC pRedBC? vBC pICMS vICMS modBCST pMVAST? pRedBCST? vBCST pICMSST vICMSST vICMSDeson? motDesICMS?"; break;
                // Any other CST value is written as ICMS40 with the optional relief fields.
                default: strGrupo = "40"; strCampos = "vICMSDeson? motDesICMS?"; break;
            }
            w.WriteStartElement("ICMS");
            Grupo(w, "ICMS" + strGrupo, icms, "orig CST " + strCampos);
            w.WriteEndElement();
        }

        /// <summary>
        /// PIS e COFINS têm a mesma forma; os campos de alíquota e valor levam o nome do tributo.
        /// </summary>
        private void GerarPisCofins(XmlWriter w, string strTributo, object objTributo, string strCST)
        {
            // An empty CST writes no PIS or COFINS element at all.
            if (strCST == "")
                return;

            w.WriteStartElement(strTributo);
            switch (strCST)
            {
                case "01":
                // The field names are built from the tax name. For "PIS" the spec becomes "CST vBC
                // pPIS vPIS", so the object passed in must have members named that way.
                case "02": Grupo(w, strTributo + "Aliq", objTributo, "CST vBC p" + strTributo + " v" + strTributo); break;
                // CST 03 uses the quantity-based group: base quantity times a per-unit rate.
                case "03": Grupo(w, strTributo + "Qtde", objTributo, "CST qBCProd vAliqProd v" + strTributo); break;
                case "04":
                case "05":
                case "06":
                case "07":
                case "08":
                case "09": Grupo(w, strTributo + "NT", objTributo, "CST"); break;
                // Any CST not listed above, such as "49" or "99", uses the Outr group with base,
                // rate and value.
                default: Grupo(w, strTributo + "Outr", objTributo, "CST vBC p" + strTributo + " v" + strTributo); break;
            }
            w.WriteEndElement();
        }

        private void GerarTransp(XmlWriter w, Transp transp)
        {
            w.WriteStartElement("transp");
            Campos(w, transp, "modFrete");
            if (transp.Transporta != null)
                Grupo(w, "transporta", transp.Transporta, "CNPJ? CPF? xNome? IE? xEnder? xMun? UF?");
            if (transp.retTransp != null)
                Grupo(w, "retTransp", transp.retTransp, "vServ vBCRet pICMSRet vICMSRet CFOP cMunFG");
            if (transp.veicTransp != null)
                Grupo(w, "veicTransp", transp.veicTransp, "placa UF RNTC?");
            foreach (Reboque reboque in transp.Reboque)
                Grupo(w, "reboque", reboque, "placa UF RNTC?");
            // vagao and balsa are written after the trailers and before the volumes, following the
            // call order here.
            Campos(w, transp, "vagao? balsa?");
            foreach (Vol vol in transp.Vol)
            {
                w.WriteStartElement("vol");
                Campos(w, vol, "qVol? esp? marca? nVol? pesoL? pesoB?");
                foreach (Lacres lacre in vol.Lacres)
                    Grupo(w, "lacres", lacre, "nLacre");
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        private void GerarCana(XmlWriter w, cana cana)
        {
            w.WriteStartElement("cana");
            Campos(w, cana, "safra ref");
            foreach (fordia dia in cana.forDia)
            {
                w.WriteStartElement("forDia");
                w.WriteAttributeString("dia", dia.dia.ToString());
                // The number of decimals comes from the int value of qtde_Tipo, and tcInt means no
                // decimals. With a value of 3 the format is "0.000", so 12.5 is written "12.500".
                w.WriteElementString("qtde", dia.qtde.ToString("0" + (dia.qtde_Tipo == enumTipoCampo.tcInt ? "" : "." + new string('0', (int)dia.qtde_Tipo)), CultureInfo.InvariantCulture));
                w.WriteEndElement();
            }
            Campos(w, cana, "qTotMes qTotAnt qTotGer");
            foreach (deduc deduc in cana.deduc)
                Grupo(w, "deduc", deduc, "xDed vDed");
            Campos(w, cana, "vFor vTotDed vLiqFor");
            w.WriteEndElement();
        }

        private void Observacao(XmlWriter w, string strTag, string strCampo, string strTexto)
        {
            w.WriteStartElement(strTag);
            // xCampo goes into an attribute and xTexto into a child element.
            w.WriteAttributeString("xCampo", strCampo);
            w.WriteElementString("xTexto", strTexto);
            w.WriteEndElement();
        }

        /// <summary>
        /// Dígito verificador da chave de acesso: módulo 11, pesos de 2 a 9 da direita para a esquerda.
        /// </summary>
        private int DigitoVerificador(string strChave)
        {
            int intSoma = 0;
            int intPeso = 2;
            for (int i = strChave.Length - 1; i >= 0; i--)
            {
                // Expects the key to contain only digits. Each character's digit value is
                // multiplied by its weight.
                intSoma += (strChave[i] - '0') * intPeso;
                // Weights cycle 2, 3, …, 9 and then restart at 2, moving leftwards.
                intPeso = intPeso == 9 ? 2 : intPeso + 1;
            }
            int intResto = intSoma % 11;
            // Worked example for "123": 3×2 + 2×3 + 1×4 = 16, and 16 % 11 = 5, so the digit is 11
            // − 5 = 6. A remainder of 0 or 1 gives 0.
            return intResto < 2 ? 0 : 11 - intResto;
        }

        #endregion

        #region Eventos e pedidos

        public void GerarXMLEvento(DadosenvEvento DadosEvento)
        {
            try
            {
                // The file is named after the first event's Id, so eventos must not be empty. An
                // empty list throws here.
                using (XmlWriter w = CriarArquivo(Path.Combine(clsObjetos.FolderXml, DadosEvento.eventos[0].Id + "-canc-env.xml")))
                {
                    w.WriteStartElement("envEvento", clsConstants.consNameSpaceNFe);
                    w.WriteAttributeString("versao", DadosEvento.versao);
                    w.WriteElementString("idLote", DadosEvento.idLote);
                    foreach (Evento evento in DadosEvento.eventos)
                    {
                        w.WriteStartElement("evento");
                        w.WriteAttributeString("versao", evento.versao);
                        w.WriteStartElement("infEvento");
                        w.WriteAttributeString("Id", evento.Id);
                        Campos(w, evento, "cOrgao tpAmb CNPJ chNFe dhEvento tpEvento nSeqEvento verEvento");
                        w.WriteStartElement("detEvento");
                        // detEvento carries the same versao as its enclosing evento.
                        w.WriteAttributeString("versao", evento.versao);
                        Campos(w, evento, "descEvento nProt xJust");
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GerarXMLStatusServicoNFe(consStatServ DadosStatServ)
        {
            try
            {
                // A timestamp with milliseconds names the file, so successive status requests get
                // separate files.
                using (XmlWriter w = CriarArquivo(Path.Combine(clsObjetos.FolderXml, DateTime.Now.ToString("yyyyMMddTHHmmssfff") + "-ped-sta.xml")))
                {
                    w.WriteStartElement("consStatServ", clsConstants.consNameSpaceNFe);
                    w.WriteAttributeString("versao", DadosStatServ.versao);
                    // cUF is padded to two digits. xServ is the fixed text "STATUS", not taken
                    // from the object.
                    Campos(w, DadosStatServ, "tpAmb cUF:00");
                    w.WriteElementString("xServ", "STATUS");
                    w.WriteEndElement();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GerarXMLInutilizacaoNFe(pedInut DadosPedInut)
        {
            try
            {
                // The Id is stored back into DadosPedInut before writing, and it is used both as
                // the file name and as the Id attribute.
                DadosPedInut.chave = GerarChaveLInutilizacaoPainel(DadosPedInut);

                using (XmlWriter w = CriarArquivo(Path.Combine(clsObjetos.FolderXml, DadosPedInut.chave + "-ped-inu.xml")))
                {
                    w.WriteStartElement("inutNFe", clsConstants.consNameSpaceNFe);
                    w.WriteAttributeString("versao", DadosPedInut.versao);
                    w.WriteStartElement("infInut");
                    w.WriteAttributeString("Id", DadosPedInut.chave);
                    // tpAmb is written separately because the fixed xServ must come between it and
                    // the remaining fields.
                    Campos(w, DadosPedInut, "tpAmb");
                    w.WriteElementString("xServ", "INUTILIZAR");
                    Campos(w, DadosPedInut, "cUF:00 ano:00 CNPJ mod serie nNFIni nNFFin xJust");
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GerarXMLConsultaNFe(consNFe DadosConsNFe)
        {
            try
            {
                using (XmlWriter w = CriarArquivo(Path.Combine(clsObjetos.FolderXml, DadosConsNFe.chNFe + "-ped.xml")))
                {
                    w.WriteStartElement("consSitNFe", clsConstants.consNameSpaceNFe);
                    w.WriteAttributeString("versao", DadosConsNFe.versao);
                    // Unlike the status request, xServ comes from the object; the example passes
                    // "CONSULTAR".
                    Campos(w, DadosConsNFe, "tpAmb xServ chNFe");
                    w.WriteEndElement();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Id da inutilização: "ID" + cUF + ano + CNPJ + modelo + série + número inicial + número final.
        /// </summary>
        public string GerarChaveLInutilizacaoPainel(pedInut DadosPedInut)
        {
            // Produces "ID" plus 41 digits: 2 + 2 + 14 + 2 + 3 + 9 + 9. With serie 1 and the range
            // 2–5, the tail is "001000000002000000005".
            return "ID" + DadosPedInut.cUF.ToString("00") + DadosPedInut.ano.ToString("00") + clsFuncoes.LimpaNumeros(DadosPedInut.CNPJ).PadLeft(14, '0')
                + ((int)DadosPedInut.mod).ToString("00") + DadosPedInut.serie.ToString("000") + DadosPedInut.nNFIni.ToString("000000000") + DadosPedInut.nNFFin.ToString("000000000");
        }

        #endregion

        #region Escrita dos campos

        private XmlWriter CriarArquivo(string strArquivo)
        {
            // FileName is set before the file is created, so it names the target even if creation
            // then fails.
            FileName = strArquivo;
            if (File.Exists(strArquivo))
                File.Delete(strArquivo);

            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF8Encoding(false) writes no byte-order mark. The default settings keep the XML
            // declaration and add no indentation.
            settings.Encoding = new UTF8Encoding(false);
            return XmlWriter.Create(strArquivo, settings);
        }

        private void Grupo(XmlWriter w, string strTag, object objeto, string strCampos)
        {
            w.WriteStartElement(strTag);
            Campos(w, objeto, strCampos);
            w.WriteEndElement();
        }

        private void Campos(XmlWriter w, object objeto, string strCampos)
        {
            // Names are separated by single spaces; a double space would produce an empty name and
            // fail the lookup.
            foreach (string strItem in strCampos.Split(' '))
            {
                // The suffixes are parsed in this order: "?" marks an optional field, then ":fmt"
                // gives a number format, then "tag=campo" renames. For example, "nSeqAdic=nSeqAdi"
                // writes the tag nSeqAdic from the member nSeqAdi.
                string strCampo = strItem.TrimEnd('?');
                bool blnOpcional = strCampo.Length != strItem.Length;
                string strFormato = "";
                if (strCampo.Contains(":"))
                {
                    strFormato = strCampo.Substring(strCampo.IndexOf(':') + 1);
                    strCampo = strCampo.Substring(0, strCampo.IndexOf(':'));
                }
                string strTag = strCampo;
                if (strCampo.Contains("="))
                {
                    strTag = strCampo.Substring(0, strCampo.IndexOf('='));
                    strCampo = strCampo.Substring(strCampo.IndexOf('=') + 1);
                }

                FieldInfo campo = objeto.GetType().GetField(strCampo);
                // A public field is tried first, then a property. A name that matches neither
                // makes GetProperty return null, and the call throws.
                object valor = campo != null ? campo.GetValue(objeto) : objeto.GetType().GetProperty(strCampo).GetValue(objeto, null);

                string strValor;
                if (valor is double)
                    strValor = (double)valor == 0 && blnOpcional ? "" : ((double)valor).ToString("0.00##########", CultureInfo.InvariantCulture);
                else if (valor is DateTime)
                    strValor = (DateTime)valor == DateTime.MinValue ? "" : ((DateTime)valor).ToString("yyyy-MM-dd");
                else if (valor is int || valor is Enum)
                    strValor = Convert.ToInt32(valor) == 0 && blnOpcional ? "" : Convert.ToInt32(valor).ToString(strFormato);
                else
                    strValor = valor == null ? "" : valor.ToString();

                // A required field with no value is still written, as an empty element.
                if (strValor == "" && blnOpcional)
                    continue;

                w.WriteElementString(strTag, strValor);
            }
        }

        #endregion
    }
}
