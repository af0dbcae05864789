-- Rules of the MaxVU Rail Limiter driver (ZendeVo). Every data item runs this script in its own
-- Lua state; SetEnumValid and ChangeEnumString act on the item whose DataDefinitions entry names
-- the function.

-- Limit.ResetSource, knocked on by Options.DigitalInput: a reset through the digital input is
-- offered only when the input is fitted.
function ResetSource_FollowsDigitalInput()
    local fitted = DM_GetCurrentValue("Options.DigitalInput") ~= 0
    SetEnumValid(1, fitted)
    SetEnumValid(2, fitted)
    if fitted then
        ChangeEnumString(1, DM_GetLanguageString("Reset_DigitalInput"))
    else
        ChangeEnumString(1, DM_GetLanguageString("Reset_DigitalInput_NotFitted"))
    end
end
