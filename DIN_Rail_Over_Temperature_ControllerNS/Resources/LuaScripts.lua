-- Rules of the 1030 DIN rail over-temperature controller driver. Every data item runs this
-- script in its own Lua state; SetEnumValid and ChangeEnumString act on the item whose
-- DataDefinitions entry names the function.

-- Limit.InputType, knocked on by Options.ModelType: a Pt100 resistance thermometer can be
-- chosen only on the universal input model.
function InputType_FollowsModelType()
    local universal = DM_GetCurrentValue("Options.ModelType") == 1
    SetEnumValid(2, universal)
    if universal then
        ChangeEnumString(2, DM_GetLanguageString("Input_Pt100"))
    else
        ChangeEnumString(2, DM_GetLanguageString("Input_Pt100_NeedsUniversal"))
    end
end
