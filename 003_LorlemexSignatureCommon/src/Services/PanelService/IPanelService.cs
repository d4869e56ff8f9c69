/*
 * Contract for looking up panels and panel metadata by id, short name, version or product type,
 * and for listing what is available. GetPanelId turns a short name and a version into the id that
 * GetPanel and HasPanel take.
 */
using System.Collections.Generic;
using Lorlemex.Signature.Common.domain;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using ProductType = Lorlemex.Signature.Common.ProductType;

namespace Lorlemex.Signature.Common.Services.PanelService;

public interface IPanelService
{
    public PanelId GetPanelId(PanelShortName panelShortName, PanelVersion panelVersion);
    public Panel GetPanel(PanelId panelId, PanelVersion panelVersion);
    public bool HasPanel(PanelId panelId, PanelVersion panelVersion);
    public Panel GetByProductTypeAndVersion(string productType, PanelVersion version);
    public List<string> GetAllPanelNames();
    public Panel GetByShortNameAndVersion(PanelShortName panelShortName, PanelVersion version);
    public List<PanelInfo> GetAllUserPanelInfoByType(ProductType productType);
    public List<PanelInfo> GetAllSystemPanelInfoByType(ProductType productType);
    public List<PanelInfo> GetAllPanelInfoByType(ProductType productType);
    public List<PanelInfo> GetAllPanelInfo();
    public List<Panel> GetAllPanels();
    List<ProductType> GetAvailableProductTypes();
}
